/*
 * Mirrors the paths in Util.MRU.RecentFiles as an observable list of RecentProject entries, filled
 * at construction and rebuilt by UpdateMRUList. LoadRecentCommand opens a chosen entry through the
 * main view model's OpenProjectCommand. If the file no longer exists, it logs the problem, shows
 * an error and removes the entry. Both removal methods delete from the displayed list and from
 * Util.MRU so the two stay in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using nVe.Utils;
using System.IO;
using CommunityToolkit.Mvvm.Input;
using VWF;

namespace nVe.ViewModel
{
    public class RecentProject
    {
        public string ProjectName { get; set; }
        public string FullPath { get; set; }
    }

    public class RecentFilesViewModel : NveVMBase
    {
        public ObservableCollection<RecentProject> RecentProjects { get; } =
            new ObservableCollection<RecentProject>();

        public RecentFilesViewModel()
        {
            UpdateMRUList();
        }

        private RelayCommand<RecentProject> _loadRecentCommand;
        public RelayCommand<RecentProject> LoadRecentCommand
        {
            get
            {
                // The command is built on first access and cached. Its can-execute check returns
                // false while a project is loaded or loading, so a second project cannot be opened
                // over the current one.
                return _loadRecentCommand
                    ?? (_loadRecentCommand = new RelayCommand<RecentProject>(
                        p =>
                        {
                            if (p != null)
                            {
                                // When the file is missing, the entry is removed from both the
                                // list and the MRU store, so it disappears from future lists.
                                if (File.Exists(p.FullPath))
                                {
                                    MainViewModel main = ViewModelLocator.Main;
                                    if (main != null && main.OpenProjectCommand.CanExecute(p.FullPath))
                                        main.OpenProjectCommand.Execute(p.FullPath);
                                }
                                else
                                {
                                    string logMsg = "Project file: " + p.FullPath +
                                        " does not exist. Removing from recent projects list";
                                    NveVMBase.NLog(logMsg);
                                    MainViewModel main = ViewModelLocator.Main;
                                    main.ShowOKMessage("Project File Not Found", logMsg,
                                        EnLogLevel.ERROR, 5d);
                                    RemoveRecentProject(p.FullPath);
                                }
                            }
                        },
                        p => !IsProjectLoaded()));
            }
        }

        private static bool IsProjectLoaded()
        {
            return ViewModelLocator.Main.IsProjectLoadedOrLoading();
        }

        public void UpdateMRUList()
        {
            // Clearing first lets repeated calls rebuild the list without duplicate entries. For
            // example, a path ending in demo.nve is shown as "demo".
            RecentProjects.Clear();
            var fl = Util.MRU.RecentFiles;
            foreach (string e in fl)
            {
                RecentProject p = new RecentProject()
                {
                    FullPath = e,
                    ProjectName = System.IO.Path.GetFileNameWithoutExtension(e)
                };
                RecentProjects.Add(p);
            }
        }

        public void RemoveAllRecentProjects()
        {
            // The loop runs over a copy because removing items from a collection while enumerating
            // it throws InvalidOperationException.
            ObservableCollection<RecentProject> rpCopy = new ObservableCollection<RecentProject>(RecentProjects);
            foreach (var p in rpCopy)
            {
                RecentProjects.Remove(p);
                Util.MRU.RemoveFile(p.FullPath);
            }
        }

        public void RemoveRecentProject(string prjPath)
        {
            RecentProject foundP = null;
            foreach (RecentProject p in RecentProjects)
            {
                // Paths are matched without regard to case, using the current culture, and the
                // loop stops at the first match.
                if (String.Equals(p.FullPath, prjPath, StringComparison.CurrentCultureIgnoreCase))
                {
                    foundP = p;
                    break;
                }
            }
            // An unmatched path leaves both the list and the MRU store unchanged.
            if (foundP != null)
            {
                RecentProjects.Remove(foundP);
                // The stored path is passed on here, and its case may differ from prjPath.
                Util.MRU.RemoveFile(foundP.FullPath);
            }
        }
    }
}
