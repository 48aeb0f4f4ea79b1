/*
 * Workspace for editing the project notes held by the main view model, tracking unsaved edits
 * through a marker prefixed to the tab title. Init copies the notes from the main view model and
 * clears the marker. Saving goes through the main view model's save command and clears the marker
 * only when that command can run. On close, a modified workspace asks whether to discard the
 * edits, unless the close-all-without-saving flag is already set.
 */
using CommunityToolkit.Mvvm.Input;

namespace nVe.ViewModel
{
   public class NotesViewModel : WorkspaceViewModel
   {
      public NotesViewModel() { }

      public void Init()
      {
         // Takes a copy of the current notes text; edits here reach the project only through
         // SaveNotesCommand.
         ProjectNotes = ViewModelLocator.Main.ProjectNotes;
         // Freshly loaded notes count as unmodified.
         ClearModifiedFlag();
      }

      #region Commands
      private RelayCommand _saveNotesCommand;
      private RelayCommand _showHelpCommand;
      #endregion

      #region RelayCommandProperties
      public RelayCommand SaveNotesCommand
      {
         get { return _saveNotesCommand ??= new RelayCommand(() =>
         {
            MainViewModel vm = ViewModelLocator.Main;
            // When the main command cannot run, nothing is saved and the marker stays.
            if (vm.SaveNotesCommand.CanExecute(null))
            {
               vm.SaveNotesCommand.Execute(null);
               ClearModifiedFlag();
            }
         }); }
      }

      public RelayCommand ShowHelpCommand
      {
         get
         {
            return _showHelpCommand ??= new RelayCommand(() =>
            {
               MainViewModel vm = ViewModelLocator.Main;
               if (vm?.ShowHelpHtmlCommand.CanExecute(null) == true)
               {
                  vm.ShowHelpHtmlCommand.Execute("Notes.html");
               }
            });
         }
      }
      #endregion

      #region Notes View Model directly bound properties
      private string _notesTitle = string.Empty;
      private string _projectNotes = string.Empty;
      private bool _viewOpen;
      public string NotesTitle
      {
         get { return _notesTitle; }
         set { SetProperty(ref _notesTitle, value, "NotesTitle"); }
      }
      public string ProjectNotes
      {
         get { return _projectNotes; }
         set { SetProperty(ref _projectNotes, value, "ProjectNotes"); }
      }
      public bool ViewOpen
      {
         get { return _viewOpen; }
         set { SetProperty(ref _viewOpen, value, nameof(ViewOpen)); }
      }
      #endregion

      public void SetModifiedFlag()
      {
         ModifiedFlag = true;
         // The case-insensitive check keeps the marker from being added twice.
         if (!DisplayName.StartsWith(nVe.Utils.NveAppAttributes.ModifiedFlagTabDisplay, System.StringComparison.CurrentCultureIgnoreCase))
         {
            DisplayName = nVe.Utils.NveAppAttributes.ModifiedFlagTabDisplay + DisplayName;
         }
      }

      public override void ClearModifiedFlag()
      {
         ModifiedFlag = false;
         if (DisplayName.StartsWith(nVe.Utils.NveAppAttributes.ModifiedFlagTabDisplay, System.StringComparison.CurrentCultureIgnoreCase))
         {
            // Strips exactly the marker's length from the front of the title, restoring the
            // unmarked name.
            DisplayName = DisplayName.Remove(0, nVe.Utils.NveAppAttributes.ModifiedFlagTabDisplay.Length);
         }
      }

      public override void InitWorkspace()
      {
         base.InitWorkspace();
         DisplayName = "Project Notes";
         // The unmarked title is kept separately for the close warnings, which must not show the
         // marker.
         DisplayNameUnMod = DisplayName;
      }

      public override bool IsWorkspaceOkToClose(bool closingAll)
      {
         bool bRetVal = true;
         MainViewModel vm = ViewModelLocator.Main;
         // No question is asked when nothing changed or when an earlier dialog already chose to
         // close everything without saving.
         if (ModifiedFlag && !vm.CloseAllWithoutSaving)
         {
            bool? bRetValFromDialog;
            // Closing all tabs offers a third answer that applies to every remaining modified
            // workspace.
            if (closingAll)
            {
               bRetValFromDialog = vm?.ShowYesNoYesToAllDialog("WARNING: " + DisplayNameUnMod + " view is modified", "Do you want to close without saving?", nVe.ViewModel.Dialogs.DIALOG_ICON.Warn);
            }
            else
            {
               bRetValFromDialog = vm?.ShowYesNoDialog("WARNING: " + DisplayNameUnMod + " view is modified", "Do you want to close without saving?", nVe.ViewModel.Dialogs.DIALOG_ICON.Warn);
            }
            // A null answer sets CloseAllWithoutSaving so the remaining modified workspaces close
            // without asking. A false answer keeps this one open, and true lets it close.
            if (bRetValFromDialog == null)
            {
               vm.CloseAllWithoutSaving = true;
            }
            else if (bRetValFromDialog == false)
            {
               bRetVal = false;
            }
         }
         return bRetVal;
      }

      protected override void OnDispose()
      {
         base.OnDispose();
      }
   }
}
