/*
 * Code-behind for a variable tree whose DataContext can be a ControlVarsViewModel, a
 * BreakpointsViewModel or a DlgDataLoggingViewModel. Double-click, Return and the context menu
 * pass the selected item to whichever of these the DataContext is. The Find box builds a flat,
 * cached list of names through GetVarList and keeps the names that contain the search text. It
 * then steps through those matches with _findNext, resuming after the currently selected item.
 * Typing directly into the tree does a separate type-ahead search on the display names of visible
 * nodes, with keystrokes joined when they come within 0.2 seconds of each other.
 */
using nVe.DataServices;
using nVe.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TreeItem = nVe.ViewModel.ControlVarTreeItemViewModel;

namespace nVe.UserControls
{
    /// <summary>
    /// Interaction logic for ControlVarsTree.xaml
    /// </summary>
    public partial class ControlVarsTree : UserControl
    {
        /// <summary>
        /// Last selected tree item, re-read from CVarsTreeView.SelectedItem by most handlers;
        /// GetSelectedFindNext uses it to decide where the next Find resumes.
        /// </summary>
        private TreeItem _selectedItem = null;
        /// <summary>
        /// Flattened names from every root's GetVarList, built on the first Find and discarded by
        /// ResetSearchParameters; its order defines what "next" means in FindNextVarname.
        /// </summary>
        private List<string> _searchvarslist = new List<string>();
        /// <summary>
        /// Index into the current list of name matches for the next Find; raised by one after each
        /// successful selection and wrapped to 0 when out of range.
        /// </summary>
        private int _findNext = 0;
        /// <summary>
        /// Type-ahead flag: true once the traversal has passed the selected node, or from the start
        /// when nothing is selected; only while it is true can a node match.
        /// </summary>
        bool Searchstartfound = false;
        /// <summary>
        /// Cached root items from ItemsSource; when ItemsSource is null the previous list is kept.
        /// </summary>
        List<TreeItem> treeItems = new List<TreeItem>();
        /// <summary>
        /// Result of SearchTreeView: NotFound means keep walking, Found means a node was selected,
        /// Done means the selected node was reached again and the walk must stop.
        /// </summary>
        enum SearchReturn { NotFound, Done, Found };

        public ControlVarsTree()
        {
            InitializeComponent();

            //Associate the Contextmenu
            CVarsTreeView.ContextMenu = CVarsTreeView.Resources["NodeContext"] as System.Windows.Controls.ContextMenu;
        }

        #region EventHandlers

        private void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // When the sender is a TreeViewItem that is not selected, nothing happens, so only the
            // selected item's container acts. CVarsTreeView_KeyUp also calls this handler with a
            // null event; there the sender is not a TreeViewItem, so the check passes.
            if (sender.GetType() == typeof(TreeViewItem) && !((TreeViewItem)sender).IsSelected)
                return;

            _selectedItem = CVarsTreeView.SelectedItem as TreeItem;
            if (_selectedItem == null) return;

            if (_selectedItem.VarsList.Count != 0) return;   // expand|collapse the parent and do not add to watch

            //Trigger Add to WatchCommand
            ControlVarsViewModel vm = this.DataContext as ControlVarsViewModel;
            // The DataContext is tried against the three view model types in turn; if it is none
            // of them, the double-click does nothing.
            if (vm != null)
            {
                vm.AddTreeVarsCommand.Execute(_selectedItem);
                return;
            }

            BreakpointsViewModel bp = this.DataContext as BreakpointsViewModel;
            if (bp != null)
            {
                bp.AddTreeVarsCommand.Execute(_selectedItem);
                return;
            }

            ViewModel.Dialogs.DlgDataLoggingViewModel dlg = this.DataContext as ViewModel.Dialogs.DlgDataLoggingViewModel;
            if (dlg != null)
            {
                dlg.AddTreeVarsCommand.Execute(_selectedItem);
            }
        }

        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                item.BringIntoView();
                // Marking the event handled keeps the Selected event from reaching ancestor
                // TreeViewItems and scrolling them into view in place of the selected item.
                e.Handled = true;
            }

            // Refreshed even when the sender is not a TreeViewItem.
            _selectedItem = CVarsTreeView.SelectedItem as TreeItem;
        }

        #endregion

        #region Search

        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit to the search text discards the cached names and the match position, so the
            // next Find starts over.
            ResetSearchParameters();
        }

        private void ResetSearchParameters()
        {
            _searchvarslist = new List<string>();
            _findNext = 0;
        }

        /// <summary>
        /// Finds the next node whose name contains the Find text. Example: when the selected item's
        /// path is match 0 of three, GetSelectedFindNext yields 1 and that name is used; from match
        /// 2 the index becomes 3 and wraps to 0, so searching cycles.
        /// </summary>
        private void PerformSearch()
        {
            System.Collections.IEnumerable tvItems = CVarsTreeView.ItemsSource;
            if (tvItems != null)
                treeItems = tvItems.Cast<TreeItem>().ToList();

            // With no root items there is nothing to search, and the cached state is left
            // unchanged.
            if (treeItems.Count == 0)
                return;

            string varName = string.Empty;
            // The name list is collected only once per search session, until the text changes or
            // Escape is pressed.
            if (_searchvarslist.Count == 0)
            {
                for (int x = 0; x < treeItems.Count; x++)
                {
                    _searchvarslist.AddRange(treeItems[x].GetVarList());
                }
            }

            if (_searchvarslist.Count > 0)
            {
                //check which names match the search term
                List<string> nameMatches = _searchvarslist.Where(s => s.IndexOf(txtSearch.Text, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
                int countMatches = nameMatches.Count;
                // When nothing matches, a dialog is shown if the main view model is available, and
                // the selection and _findNext stay as they were.
                if (nameMatches.Count == 0)
                {
                    ViewModel.MainViewModel mvm = ViewModelLocator.Main;
                    string msg = "\"" + txtSearch.Text + "\" not found";
                    mvm?.ShowOkDialog("Search Failed", msg);
                    return;
                }

                _findNext = GetSelectedFindNext(nameMatches, _findNext);    // a prev selected leaf must be found before a new search continues

                // Example: with 3 matches, a _findNext of 3 becomes 0. A negative value, which
                // only a caller could pass in, also becomes 0.
                if (_findNext >= countMatches)
                    _findNext = 0;
                else if (_findNext < 0)
                    _findNext = 0;
                
                varName = nameMatches[_findNext];
            }

            if (varName.Length == 0)
                return;

            TreeItem searchres = null;
            // SearchForText is called on every root with the chosen full name, and the non-null
            // results are kept. Each result is then searched again with the typed text, and the
            // first non-null node is used.
            List<TreeItem> resultslist = treeItems.Select<TreeItem, TreeItem>(item => item.SearchForText(varName)).Where(y => y != null).ToList();

            for (int i = 0; i < resultslist.Count; i++)
            {
                searchres = resultslist[i].SearchForText(txtSearch.Text);
                if (searchres != null)
                    break;
            }

            // If no node is found, _findNext is not advanced.
            if (searchres == null)
                return;

            //Expand the Tree and Select the Found Item
            if(searchres.Parent != null)
                searchres.Parent.IsExpanded = true;

            // Only the direct parent is expanded before selecting; selection then brings the item
            // into view through TreeViewItem_Selected.
            searchres.IsSelected = true;
            // Moves on to the next match; on the next Find, GetSelectedFindNext may replace this
            // value based on whatever is selected then.
            _findNext++;
        }

        /// <summary>
        /// Returns currentFindIndex unchanged when nothing is selected. If the selected path is
        /// itself a match, the result is its index plus one, which may equal the match count and is
        /// wrapped by the caller. Otherwise FindNextVarname is used, and a result of -1 becomes 0.
        /// </summary>
        private int GetSelectedFindNext(List<string> nameMatches, int currentFindIndex)
        {
            int iFindNext = currentFindIndex;
            if (_selectedItem != null)
            {
                string selectedvarname = _selectedItem.PathName;

                if (nameMatches.Contains(selectedvarname))
                {
                    iFindNext = nameMatches.IndexOf(selectedvarname) + 1;
                }
                else
                {
                    int iFound = FindNextVarname(nameMatches, selectedvarname);
                    if (iFound > -1)
                    {
                        iFindNext = iFound;
                    }
                    else
                    {
                        iFindNext = 0; //No need to select next - Target varible was possibly deleted from tree
                    }
                }
            }

            return iFindNext;
        }

        /// <summary>
        /// Walks _searchvarslist from the selected name and returns the nameMatches index of the
        /// first later name that is a match, or -1. Example: list ["A","A.b","A.c"], matches
        /// ["A.c"], varname "A" starts at index 0, skips "A" and "A.b", and returns 0 for "A.c".
        /// </summary>
        private int FindNextVarname(List<string> nameMatches, string varname)
        {
            int findnext = -1;
            if (_searchvarslist.Count == 0)
                return findnext;

            int countvars = _searchvarslist.Count;
            if (_searchvarslist.Contains(varname))
            {
                //Find selected Item Name & return next name that matches
                for (int i = _searchvarslist.IndexOf(varname); i < countvars; i++)
                {
                    string str = _searchvarslist[i];
                    if (nameMatches.Contains(str))
                    {
                        findnext = nameMatches.IndexOf(str);
                        break;
                    }
                }
            }
            else
            {
                //find next var
                int iStart = -1;
                string var;
                // Fallback when the selected path is not in the list, for example a parent node:
                // start at the first name beginning with it, compared case-insensitively.
                for (int i = 0; i < countvars; i++)
                {
                    var = _searchvarslist[i];
                    if (var.StartsWith(varname, StringComparison.InvariantCultureIgnoreCase))
                    {
                        iStart = i;
                        break;
                    }
                }

                if (iStart > -1)
                {
                    for (int i = iStart; i < countvars; i++)
                    {
                        var = _searchvarslist[i];
                        if (nameMatches.Contains(var))
                        {
                            findnext = nameMatches.IndexOf(var);
                            break;
                        }
                    }
                }
            }

            return findnext;
        }

        #endregion

        #region ContextMenu

        /// <summary>
        /// Passes the Node of whichever view model is the DataContext, together with the selected
        /// path, to MainViewModel.GoToGap.
        /// </summary>
        private void GoToGAPContext_Click(object sender, RoutedEventArgs e)
        {
            _selectedItem = CVarsTreeView.SelectedItem as TreeItem;
            if (_selectedItem != null)
            {
                ViewModel.MainViewModel mvm = ViewModelLocator.Main;

                BreakpointsViewModel bvm = this.DataContext as BreakpointsViewModel;
                if (bvm != null)
                {
                    mvm?.GoToGap(bvm.Node, _selectedItem.PathName);
                    return;
                }

                ControlVarsViewModel cvm = this.DataContext as ControlVarsViewModel;
                if (cvm != null)
                {
                    mvm?.GoToGap(cvm.Node, _selectedItem.PathName);
                    return;
                }

                ViewModel.Dialogs.DlgDataLoggingViewModel dvm = this.DataContext as ViewModel.Dialogs.DlgDataLoggingViewModel;
                if (dvm != null)
                {
                    mvm?.GoToGap(dvm.Node, _selectedItem.PathName);
                }
            }
        }

        /// <summary>
        /// Same dispatch as a double-click, but without the check for children, so a parent node
        /// can also be passed to AddTreeVarsCommand.
        /// </summary>
        private void NodeContext_Click(object sender, RoutedEventArgs e)
        {
            _selectedItem = CVarsTreeView.SelectedItem as TreeItem;

            if (_selectedItem == null) return;

            ControlVarsViewModel vm = this.DataContext as ControlVarsViewModel;
            if (vm != null)
            {
                vm.AddTreeVarsCommand.Execute(_selectedItem);
                return;
            }

            BreakpointsViewModel bp = this.DataContext as BreakpointsViewModel;
            if (bp != null)
            {
                bp.AddTreeVarsCommand.Execute(_selectedItem);
                return;
            }

            ViewModel.Dialogs.DlgDataLoggingViewModel dlg = this.DataContext as ViewModel.Dialogs.DlgDataLoggingViewModel;
            if (dlg != null)
            {
                dlg.AddTreeVarsCommand.Execute(_selectedItem);
            }
        }

        /// <summary>
        /// Selects the item under the pointer on right-click, so ContextMenuOpening and the menu
        /// handlers read that item from SelectedItem; any exception is discarded and the click goes
        /// on unhandled.
        /// </summary>
        private void CVarsTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
                if (treeViewItem != null)
                {
                    treeViewItem.Focus();
                    treeViewItem.IsSelected = true;
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Climbs visual parents from the clicked element until it reaches a TreeViewItem; returns
        /// null when the root is reached without one.
        /// </summary>
        static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        #endregion

        #region Buttons

        #region Var Search

        private void TxtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Clearing the text also raises TextChanged, which resets the same state.
                txtSearch.Text = "";
                ResetSearchParameters();
                return;
            }

            if (e.Key == Key.Return)
            {
                // Return acts like the Find button.
                FindButton_Click(sender, e);
            }
        }

        private void FindButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtSearch.Text))
                return;

            PerformSearch();
        }

        #endregion

        #region Variable Tree

        /// <summary>
        /// Type-ahead text built up by CVarsTreeView_TextInput; LastSearch holds the time of the
        /// previous keystroke.
        /// </summary>
        private string Searchterm = "";
        private DateTime LastSearch = DateTime.Now;
        private void CVarsTreeView_KeyUp(object sender, KeyEventArgs e)
        {
            // Keys whose enum values lie below Key.A, such as arrows, Space and Return, clear the
            // type-ahead text.
            if (e.Key < Key.A)
                Searchterm = "";

            if (e.Key == Key.Return)
            {
                _selectedItem = CVarsTreeView.SelectedItem as TreeItem;
                if (_selectedItem == null) return;

                if (_selectedItem.VarsList.Count != 0)   // expand|collapse the parent and do not add to watch
                {
                    _selectedItem.IsExpanded = !_selectedItem.IsExpanded;
                }
                else
                {
                    // Leaves reuse the double-click handler with a null event argument; that
                    // handler reads only the sender.
                    TreeViewItem_MouseDoubleClick(sender, null);
                }
            }
        }

        /// <summary>
        /// The first pass matches only nodes after the selection. If it finds nothing,
        /// Searchstartfound is usually already true, so the second pass matches from the top and
        /// stops with Done on reaching the selected node again. Example: with "a1" selected, typing
        /// "b" selects the first visible node after it that starts with "b", or else the first one
        /// above it.
        /// </summary>
        private void CVarsTreeView_TextInput(object sender, TextCompositionEventArgs e)
        {
            TimeSpan timediff = DateTime.Now - LastSearch;
            if (timediff.TotalSeconds > 0.2)
                Searchterm = "";

            LastSearch = DateTime.Now;
            Searchterm += e.Text;
            Searchstartfound = CVarsTreeView.SelectedItem == null;

            foreach (var item in CVarsTreeView.Items)
            {
                TreeItem tv = item as TreeItem;
                if (tv != null)
                {
                    if (SearchTreeView(tv, Searchterm) == SearchReturn.Found)
                        return;
                }
            }

            //Search from Start
            foreach (var item in CVarsTreeView.Items)
            {
                TreeItem tv = item as TreeItem;
                if (tv != null)
                {
                    if (SearchTreeView(tv, Searchterm) == SearchReturn.Found)
                        return;
                }
            }
        }

        private SearchReturn SearchTreeView(TreeItem node, string searchterm)
        {
            // A node matches when matching has started, or when the term has more than one
            // character and the node is the one already selected. Extending "a" to "ab" therefore
            // keeps the current item if it still fits.
            if (((searchterm.Length > 1 && node.IsSelected) || Searchstartfound) && node.DisplayName.StartsWith(searchterm, StringComparison.InvariantCultureIgnoreCase))
            {
                node.IsSelected = true;
                return SearchReturn.Found;
            }

            // The first time the selected node is reached, matching begins; a second visit to it
            // returns Done.
            if (node.IsSelected)
            {
                if (Searchstartfound)
                    return SearchReturn.Done;

                Searchstartfound = true;
            } 

            // Children of collapsed nodes are skipped, so type-ahead only reaches names on visible
            // nodes.
            if (node.IsExpanded == false)
                return SearchReturn.NotFound;

            foreach (TreeItem tv in node.VarsList)
            {
                SearchReturn returncode = SearchTreeView(tv, searchterm);
                if (returncode != SearchReturn.NotFound)
                    return returncode;
            }

            return SearchReturn.NotFound;
        }

        private void CVarsTreeView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Sets the menu flags before the menu opens. Go to GAP is offered only for paths
            // containing a dot. In the breakpoint view only leaves can be added, and the menu is
            // hidden when neither action applies.
            _selectedItem = CVarsTreeView.SelectedItem as TreeItem;
            if (_selectedItem == null)
                return;

            ControlVarsViewModel cvm = this.DataContext as ControlVarsViewModel;
            if (cvm != null)
            {
                cvm.CanGoToGap = _selectedItem.PathName.Contains(".");
                cvm.CanAddToView = true;
                cvm.ShowContextMenu = true;
                return;
            }

            BreakpointsViewModel bvm = this.DataContext as BreakpointsViewModel;  //Breakpoint Manager
            if (bvm != null)
            {
                bvm.CanGoToGap = _selectedItem.PathName.Contains(".");
                bvm.CanAddToView = _selectedItem.VarsList.Count == 0;
                bvm.ShowContextMenu = bvm.CanGoToGap || bvm.CanAddToView;
                return;
            }

            ViewModel.Dialogs.DlgDataLoggingViewModel dvm = this.DataContext as ViewModel.Dialogs.DlgDataLoggingViewModel;   // logging dlg
            if (dvm != null)
            {
                dvm.CanGoToGap = _selectedItem.PathName.Contains(".");
                dvm.CanAddToView = true;
                dvm.ShowContextMenu = true;
            }
        }

        //Collapse All
        private static void CollapseAll(TreeItem cvm)
        {
            cvm.IsExpanded = false;
            foreach (TreeItem item in cvm.VarsList)
            {
                if (item.VarsList.Count > 0)
                    CollapseAll(item);
            }
        }

        private void CollapseAll_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes treeItems from ItemsSource the same way PerformSearch does.
            System.Collections.IEnumerable tvItems = CVarsTreeView.ItemsSource;
            if (tvItems!= null)
                treeItems = tvItems.Cast<TreeItem>().ToList(); 

            foreach (TreeItem ctvm in treeItems)
            {
                CollapseAll(ctvm);
            }
        }

        #endregion

        #endregion

    }
}
