/*
 * Backs the welcome page workspace. It loads a title from the data service and forwards the logs,
 * help and notes buttons to the main view model's commands. It also holds bound layout values for
 * the page background and the recent project area. InitWorkspace names the tab and asks the main
 * view model for the background image.
 */
using System;
using System.Windows;
using System.Windows.Media;
using MessagingToolkit = CommunityToolkit.Mvvm.Messaging;
using InputToolkit = CommunityToolkit.Mvvm.Input;
using nVe.DataServices;

namespace nVe.ViewModel
{
  public class WelcomeViewModel : WorkspaceViewModel
  {
    readonly IDataService DataService;

    public WelcomeViewModel(IDataService dataService)
    {
      DataService = dataService ?? throw new ArgumentNullException("dataService");
      // On error the title keeps the empty string it starts with.
      DataService.GetData((item, error) =>
      {
        if (error != null)
        {
          return;
        }

        this.WelcomeTitle = item.Title;
      });
    }

    private InputToolkit.RelayCommand _showLogsCommand;
    public InputToolkit.RelayCommand ShowLogsCommand => _showLogsCommand
      ?? (_showLogsCommand = new InputToolkit.RelayCommand(() =>
         {
            MainViewModel mainVM = ViewModelLocator.Main;
            // Each welcome command runs the main command only when that command reports it can
            // execute. The welcome command has no CanExecute of its own, so its button stays
            // enabled.
            if (mainVM.ShowLogsCommand.CanExecute(null))
            {
              mainVM.ShowLogsCommand.Execute(null);
            }
          }));

    private InputToolkit.RelayCommand _showHelpCommand;
    public InputToolkit.RelayCommand ShowHelpCommand => _showHelpCommand
      ?? (_showHelpCommand = new InputToolkit.RelayCommand(() =>
         {
            MainViewModel mainVM = ViewModelLocator.Main;
            if (mainVM.ShowHelpCommand.CanExecute(null))
            {
              mainVM.ShowHelpCommand.Execute(null);
            }
          }));

    private InputToolkit.RelayCommand _showNotesCommand;
    public InputToolkit.RelayCommand ShowNotesCommand => _showNotesCommand
      ?? (_showNotesCommand = new InputToolkit.RelayCommand(() =>
         {
            MainViewModel mainVM = ViewModelLocator.Main;
            if (mainVM.ShowNotesCommand.CanExecute(null))
            {
              mainVM.ShowNotesCommand.Execute(null);
            }
          }));


    private string _welcomeTitle = string.Empty;
    private double _backgroundOpacity = 0.4;
    private ImageSource _welcomeBackground;
    private GridLength _recentProjectHeight = new GridLength(1, GridUnitType.Star);
    private GridLength _savedRecentProjectHeight = new GridLength(1, GridUnitType.Star);

    public void UpdateWelcomeBackground()
    {
      MainViewModel mainViewModel = ViewModelLocator.Main;
      // With no main view model the current background is kept.
      if (mainViewModel != null)
      {        
        WelcomeBackground = mainViewModel.UpdateWelcomeBackground();
      }
    }

    public string WelcomeTitle
    {
      get { return _welcomeTitle; }
      set { SetProperty(ref _welcomeTitle, value, "WelcomeTitle"); }
    }

    public double BackgroundOpacity
    {
      get { return _backgroundOpacity; }
      set
      {
        if (_backgroundOpacity == value)
        {
          return;
        }

        _backgroundOpacity = value;
        
        OnPropertyChanged("BackgroundOpacity");
      }
    }

    public ImageSource WelcomeBackground
    {
      get { return _welcomeBackground; }
      set
      {
        // Reference comparison: any new ImageSource object raises a change, even one showing the
        // same picture.
        if (ReferenceEquals(_welcomeBackground, value))
        {
          return;
        }

        _welcomeBackground = value;
        
        OnPropertyChanged("WelcomeBackground");
      }
    }

    public GridLength RecentProjectHeight
    {
      get { return _recentProjectHeight; }
      set
      {
        if (RecentProjectHeight == value)
        {
          return;
        }

        _recentProjectHeight = value;
        
        OnPropertyChanged("RecentProjectHeight");
      }
    }

    public GridLength SavedRecentProjectHeight
    {
      get { return _savedRecentProjectHeight; }
      set
      {
        // Don't let user set the height to 0
        if (value.Value == 0)
        {
          return;
        }

        SetProperty(ref _savedRecentProjectHeight, value, "SavedRecentProjectHeight");
      }
    }

    public override void InitWorkspace()
    {
      base.InitWorkspace();

      // The base setter pads names to at least six characters; this name is already longer, so it
      // is stored unchanged.
      DisplayName = "Welcome Page";
      // The default image shows before any project is opened.
      UpdateWelcomeBackground();
    }

    protected override void OnDispose()
    {
      base.OnDispose();
    }
  }
}
