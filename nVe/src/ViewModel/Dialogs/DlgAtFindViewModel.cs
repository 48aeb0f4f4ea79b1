/*
 * Drives the AT find dialog, where the user enters FindString, chooses where to look from
 * LookOptions and can include command names in the match. Find Next moves the selection in the AT
 * view model's open tabs to the next matching step, wrapping around, and shows a not-found message
 * if there is none. Find All collects every hit into the shared find-results view model and then
 * shows or hides that results view. Every test goes through a command's IsStringInCommand with
 * FindString and IncludeCommandNames. The Project option reloads the script list and parses each
 * file from disk, so it does not depend on which tabs are open.
 */
using AT;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using VWF.AT;
using VWF.AT.Commands;
using VWF.AT.Config;

namespace nVe.ViewModel.Dialogs
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    /// 
    public class DlgAtFindViewModel : NveVMBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// These three strings are both the entries shown in LookOptions and the values compared
        /// against SelectedOption. Changing one text therefore changes both the display and the
        /// branch taken.
        /// </summary>
        private static readonly string CURRENT_SCRIPT = "Current Script";
        private static readonly string OPEN_SCRIPTS = "Open Scripts";
        private static readonly string PROJECT = "Project";

        private string _windowTitle = "Find";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                if (_windowTitle == value)
                {
                    return;
                }

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        private string _findString = string.Empty;
        public string FindString
        {
            get { return _findString; }
            set
            {
                if (_findString == value)
                {
                    return;
                }
                _findString = value;
                OnPropertyChanged(nameof(FindString));
            }
        }

        /// <summary>
        /// Passed unchanged to IsStringInCommand by every search path in this class.
        /// </summary>
        private bool _IncludeCommandNames = false;
        public bool IncludeCommandNames
        {
            get { return _IncludeCommandNames; }
            set
            {
                if (_IncludeCommandNames == value)
                {
                    return;
                }
                _IncludeCommandNames = value;
                OnPropertyChanged(nameof(IncludeCommandNames));
            }
        }

        private string _SelectedOption = string.Empty;
        public string SelectedOption
        {
            get { return _SelectedOption; }
            set
            {
                if (_SelectedOption == value)
                {
                    return;
                }
                _SelectedOption = value;
                OnPropertyChanged(nameof(SelectedOption));
            }
        }

        /// <summary>
        /// Filled once by the constructor. Replacing the whole collection raises a change so the
        /// view rebinds.
        /// </summary>
        private ObservableCollection<string> _LookOptions = new ObservableCollection<string>();
        public ObservableCollection<string> LookOptions
        {
            get { return _LookOptions; }
            set
            {
                if (_LookOptions == value)
                {
                    return;
                }

                _LookOptions = value;
                OnPropertyChanged(nameof(LookOptions));
            }
        }

        #region Constructor

        /// <summary>
        /// The order of the Add calls is the display order. Current Script is preselected, so a
        /// fresh dialog searches only the active tab.
        /// </summary>
        public DlgAtFindViewModel()
        {
            LookOptions.Add(CURRENT_SCRIPT);
            LookOptions.Add(OPEN_SCRIPTS);
            LookOptions.Add(PROJECT);
            SelectedOption = CURRENT_SCRIPT;
        }

        #endregion    // Constructor

        #region IModalDialogViewModel Members

        /// <summary>
        /// Only copies TransformScale. DialogResult is left as it is.
        /// </summary>
        public void Init()
        {
            MainViewModel mainView = ViewModelLocator.Main;
            TransformScale = mainView.TransformScale;
        }

        public event Action RequestClose;

        public virtual void Close()
        {
            RequestClose?.Invoke();
        }
        #endregion

        /// <summary>
        /// Searches the active tab from the step after the selected one to the end, then wraps once
        /// and scans from the first step, selecting the first match. Example: with 5 steps and step
        /// 2 selected, the first pass tests steps 3 and 4 and the second pass tests 0 to 4, so the
        /// selected step itself is reached last.
        /// </summary>
        private void HandleCurrentScript()
        {
            ATViewModel atVm = ViewModelLocator.AT;

            ObservableCollection<ATStep> steps = atVm.SelectedItem.TestSteps;
            bool found = false;
            int start = atVm.SelectedItem.SelectedVarIndex;
            int count = steps.Count;
            bool firstPass = true;
            for (int i = 0; i < steps.Count; i++)
            {
                // When the selection is on the last step, nothing follows it, so the search
                // switches to the second pass at once. Setting i to -1 makes the loop's increment
                // restart at 0.
                if ((count == (start + 1)) && firstPass)
                {
                    firstPass = false;
                    start = -1;
                    i = -1;
                    continue;
                }

                // In the first pass, steps up to and including the start index are skipped. With a
                // start index of -1, nothing is skipped.
                if (i < (start + 1) && firstPass)
                {
                    continue;
                }

                // On a match, the step becomes the tab's selected step and the search stops.
                if (steps[i].Cmd.IsStringInCommand(FindString, IncludeCommandNames))
                {
                    found = true;
                    atVm.SelectedItem.SelectedVarIndex = i;
                    break;
                }
                // Reaching the last step in the first pass wraps to the start. The second pass
                // cannot wrap again, so the loop ends at count and each step is tested at most
                // twice.
                if ((i == (count - 1)) && firstPass)
                {
                    firstPass = false;
                    start = -1;
                    i = -1;
                }
            }

            // Reached for an empty tab or when neither pass found a match.
            if (!found)
            {
                ViewModelLocator.Main.ShowOkDialog("Find", "\"" + FindString + "\" not found", DIALOG_ICON.Info);
            }
        }

        private void HandleOpenScripts()
        {
            ATViewModel atVm = ViewModelLocator.AT;

            bool found = false;
            int count = atVm.ScriptTabs.Count;
            int startIndex = atVm.ScriptTabs.IndexOf(atVm.SelectedItem);
            int startLine = atVm.SelectedItem.SelectedVarIndex;
            int lineNum;
            // If the selected tab is not found in ScriptTabs, the search starts at tab 0. The
            // first-pass start line is still read from the selected tab.
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            bool firstPass = true, reset = false, doneByLine = false;
            int tabIndex = startIndex;
            do
            {
                ObservableCollection<ATStep> steps = atVm.ScriptTabs[tabIndex].TestSteps;
                // Only the starting tab in the first pass skips lines up to the selected one.
                // Every other visit uses lineNum -1, so the test i < 0 skips nothing.
                if (tabIndex == startIndex && firstPass && !reset)
                {
                    lineNum = atVm.SelectedItem.SelectedVarIndex;
                }
                else
                {
                    lineNum = -1;
                }
                if (reset)
                {
                    reset = false;
                }
                for (int i = 0; i < steps.Count; i++)
                {
                    // On the second visit to the starting tab, the lines after startLine were
                    // already tested in the first pass, so passing startLine ends the whole
                    // search.
                    if (tabIndex == startIndex && !firstPass && i > startLine)
                    {
                        doneByLine = true;
                        break;
                    }
                    if (i < (lineNum + 1) || !steps[i].Cmd.IsStringInCommand(FindString, IncludeCommandNames))
                    {
                        continue;
                    }
                    found = true;
                    // The matching tab becomes the selected tab before its line is set, so the
                    // selection moves to that tab and that line.
                    atVm.SelectedItem = atVm.ScriptTabs[tabIndex];
                    atVm.SelectedItem.SelectedVarIndex = i;
                    break;
                }

                // doneByLine also ends the do loop, because the wrap-around is then complete.
                if (found || doneByLine)
                {
                    break;
                }

                tabIndex++;

                // Wraps only once. After the first pass, reaching count ends the do loop through
                // its condition.
                if ((tabIndex == count) && firstPass)
                {
                    tabIndex = 0;
                    firstPass = false;
                    reset = true;
                }
            } while (tabIndex < count);

            if (!found)
            {
                ViewModelLocator.Main.ShowOkDialog("Find", "\"" + FindString + "\" not found", DIALOG_ICON.Info);
            }
        }

        private RelayCommand _findNextCommand;
        /// <summary>
        /// Find the next occurrence of the find string
        /// </summary>
        public RelayCommand FindNextCommand
        {
            get
            {
                // Built once and cached. The second lambda is the can-execute test: it is false
                // while Project is selected, because the next-match handlers cover only the
                // current script and the open scripts.
                return _findNextCommand ?? (_findNextCommand = new RelayCommand(
                           () =>
                           {
                               // Reads the config singleton and discards it, so its getter runs
                               // before searching.
                               _ = Config.Instance;

                               if (SelectedOption == CURRENT_SCRIPT)
                               {
                                   HandleCurrentScript();
                               }
                               else if (SelectedOption == OPEN_SCRIPTS)
                               {
                                   HandleOpenScripts();
                               }
                           },
                           () => !SelectedOption.Equals(PROJECT)));
            }
        }

        private RelayCommand _FindAllCommand;
        /// <summary>
        /// Find all occurrences of the find string and show the results
        /// </summary>
        public RelayCommand FindAllCommand
        {
            get
            {
                return _FindAllCommand ?? (_FindAllCommand = new RelayCommand(
                           () =>
                           {
                               Config config = Config.Instance;
                               // Reads the script dictionary and discards it, so its getter has
                               // run before any branch below.
                               _ = config.ScriptDictionary;
                               MainViewModel mainVm = ViewModelLocator.Main;
                               // The results view model comes from the locator, so this search
                               // fills the same instance the results view shows. Old results are
                               // cleared first, so each Find All replaces the list instead of
                               // appending to it.
                               DlgAtFindResultsViewModel findVm = ViewModelLocator.DlgAtFindResults;
                               findVm.SearchString = "Search results for: \"" + FindString + "\"";
                               findVm.Results.Clear();

                               bool found = false;
                               ATViewModel atVm = ViewModelLocator.AT;
                               if (SelectedOption == CURRENT_SCRIPT)
                               {
                                   ObservableCollection<ATStep> steps = atVm.SelectedItem.TestSteps;
                                   foreach (ATStep step in steps)
                                   {
                                       if (step.Cmd.IsStringInCommand(FindString, IncludeCommandNames))
                                       {
                                           found = true;
                                           // Hits in the current script use the tab name for
                                           // display and IndexOf plus one as the 1-based line,
                                           // which the results dialog turns back into an index.
                                           findVm.Results.Add(new FindResultsData(atVm.SelectedItem.FullName, atVm.SelectedItem.TabName, steps.IndexOf(step) + 1));
                                       }
                                   }
                                   if (found)
                                   {
                                       mainVm.ShowAtFindResults();
                                   }
                                   else
                                   {
                                       // With nothing found, the results view is hidden so an
                                       // empty list is not left on screen beside the not-found
                                       // message.
                                       mainVm.HideAtFindResults();
                                       mainVm.ShowOkDialog("Find", "\"" + FindString + "\" not found", DIALOG_ICON.Info);
                                   }
                               }
                               else if (SelectedOption == OPEN_SCRIPTS)
                               {
                                   foreach (ATTabViewModel atTabVm in atVm.ScriptTabs)
                                   {
                                       foreach (ATStep step in atTabVm.TestSteps)
                                       {
                                           if (step.Cmd.IsStringInCommand(FindString, IncludeCommandNames))
                                           {
                                               found = true;
                                               FileInfo fi = new FileInfo(atTabVm.FullName);  
                                               // The display name is the full path with its
                                               // extension cut off, made relative to the project
                                               // script location. For example, for a file ending in
                                               // .abc, the four characters of .abc are removed
                                               // before the conversion.
                                               string relName = VWF.AT.AT_Utils.ConvertFullToRelative(atTabVm.FullName.Remove(atTabVm.FullName.Length - fi.Extension.Length), config.ProjectScriptLocation);
                                               findVm.Results.Add(new FindResultsData(atTabVm.FullName, relName, atTabVm.TestSteps.IndexOf(step) + 1));
                                           }
                                       }
                                   }
                                   if (found)
                                   {
                                       mainVm.ShowAtFindResults();
                                   }
                                   else
                                   {
                                       mainVm.HideAtFindResults();
                                       mainVm.ShowOkDialog("Find", "\"" + FindString + "\" not found", DIALOG_ICON.Info);
                                   }
                               }
                               else if (SelectedOption == PROJECT)
                               {
                                   // Project scope searches the script files listed by the
                                   // reloaded dictionary through AddTreeScriptsInfo, whichever
                                   // tabs are open.
                                   found = AddTreeScriptsInfo(findVm);

                                   if (found)
                                   {
                                       mainVm.ShowAtFindResults();
                                   }
                                   else
                                   {
                                       mainVm.HideAtFindResults();
                                       mainVm.ShowOkDialog("Find", "\"" + FindString + "\" not found", DIALOG_ICON.Info);
                                   }
                               }
                           }));
            }
        }

        /// <summary>
        /// Reloads the script list, parses each listed file with a fresh ScriptParser with pop-ups
        /// suppressed, and appends a result for each matching command. Files the parser reports as
        /// invalid are skipped, and the doSave and clearUndo outputs are not used here. Returns
        /// true when at least one result was added.
        /// </summary>
        private bool AddTreeScriptsInfo(DlgAtFindResultsViewModel findVm)
        {
            bool found = false;
            Config config = Config.Instance;

            FileList newScripts = ScriptParser.ReloadScriptDictionary();
            foreach (FileItem fi in newScripts)
            {
                bool doSave = false;
                bool clearUndo = false;
                ScriptParser ps = new ScriptParser();
                bool valid = ps.LoadFile(fi.FullName, ScriptParser.SwitchInfoUpdateType.SUPPRESS_POP_UP, ref doSave, ref clearUndo);
                if (valid)
                {
                    CommandList cl = ps.Commands;
                    foreach (BaseCommand c in cl)
                    {
                        if (c.IsStringInCommand(FindString, IncludeCommandNames))
                        {
                            found = true;
                            FileInfo f = new FileInfo(fi.FullName);
                            string relName = AT_Utils.ConvertFullToRelative(fi.FullName.Remove(fi.FullName.Length - f.Extension.Length), config.ProjectScriptLocation);
                            // The line number is the command's position in the parsed list plus
                            // one, matching the 1-based numbering of the other branches.
                            findVm.Results.Add(new FindResultsData(fi.FullName, relName, cl.IndexOf(c) + 1));
                        }
                    }
                }
            }

            return found;
        }

        #region IModalDialogViewModel Data Members

        private bool? dialogResult;

        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { SetProperty(ref dialogResult, value); }
        }
        #endregion
    }

}
