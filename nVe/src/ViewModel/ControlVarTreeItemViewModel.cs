using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;

namespace nVe.ViewModel
{
    /// <summary>
    /// One node in a tree of dotted variable names. Each level groups its names by the next
    /// segment, and a node with no children stands for a full variable name.
    /// </summary>
    public class ControlVarTreeItemViewModel : NveVMBase
    {

        #region ControlVars

        // Getters
        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        public ControlVarTreeItemViewModel Parent { get; }

        /// <summary>
        /// Root constructor. Roots have no parent, so their PathName is just their name.
        /// </summary>
        public ControlVarTreeItemViewModel(string name, List<string> varnames) : this(name, null, varnames) { }

        public List<ControlVarTreeItemViewModel> VarsList { get; } = new List<ControlVarTreeItemViewModel>();

        /// <summary>
        /// Full dotted path from the root. For example, the child "Speed" under the root "Motor"
        /// gets "Motor.Speed".
        /// </summary>
        public string PathName { get; set; } = "";

        public string DisplayName { get; } = "";


        #endregion
        #region Constructors

        /// <summary>
        /// Creates a tree item and its child items
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="varnames"></param>
        /// <exception cref="ArgumentNullException"></exception>

        private ControlVarTreeItemViewModel(string name, ControlVarTreeItemViewModel parent, List<string> varnames)
        {
            if (varnames == null)
            {
                throw new ArgumentNullException(nameof(varnames));
            }

            Parent = parent;
            DisplayName = name;
            // The path is set before children are built because each child prefixes its parent's
            // PathName.
            SetPathName();
            if (varnames.Count >= 1)
            {
                LoadTreeItems(varnames);
            }
        }
        #endregion Constructors
        #region Methods

        /// <summary>
        /// Gets the names of all the vars in VarsList, recursively, BUT if VarsList is empty returns
        ///   path name as first item of returned list
        /// NOTE: this is used to get all the leaves of the tree parsed out into a setupstring defnition.
        ///       for example, when user does "Add To GAP Data View", that uses List to make the
        ///       setupstring item with a variable number of follower leaves in each item.
        /// </summary>
        /// <returns>List of leaves</returns>
        public List<string> GetVarList()
        {
            var retlist = new List<string>();
            if (VarsList?.Count > 0)
            {
                var tmplist = new List<string>();
                foreach (var item in VarsList)
                {
                    tmplist.AddRange(item.GetVarList());
                }
                retlist.AddRange(tmplist);
            }
            else
            {
                // A leaf contributes its own path. A branch contributes only the paths of its
                // leaves, never its own.
                retlist.Add(PathName);
            }

            return retlist;
        }

        public ControlVarTreeItemViewModel SearchForText(string text)
        {
            ControlVarTreeItemViewModel retItem = null;

            // Case-insensitive. A child's path contains its parent's path, so a match here ends
            // the search without visiting children.
            if (PathName.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) > -1)
            {
                retItem = this;
            }
            else if (VarsList.Count > 0)
            {
                // The search is depth-first, and the result is the first match found under the
                // first matching child.
                var validChildren = VarsList.Select(item => item.SearchForText(text)).
                    Where(y => y != null).ToList();
                for (var i = 0; i < validChildren.Count; i++)
                {
                    if (validChildren[i] == null)
                        break;
                    retItem = validChildren[i].SearchForText(text);
                    if (retItem != null)
                        break;
                }
            }
            return retItem;
        }

        /// <summary>
        /// Expands this item and all items below it
        /// </summary>
        /// <param name="bExpand">passed on to the child items</param>
        public void ExpandAllNodes(bool bExpand)
        {
            // Setting IsExpanded also expands every ancestor, so the whole path to each item is
            // opened.
            IsExpanded = true;
            if (VarsList?.Count > 0)
            {
                foreach (var turn in VarsList)
                {
                    turn.ExpandAllNodes(bExpand);
                }
            }
        }
        #endregion Methods
        #region Properties

        private bool _isExpanded;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expanding any item always opens its parents, even when this item was already
                // expanded.
                if (_isExpanded && Parent != null)
                {
                    Parent.IsExpanded = true;
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        #endregion


        #region Utility functions

        private void LoadTreeItems(List<string> varnames)
        {
            // Names are grouped by the segment that follows this item's path. A name equal to the
            // path gives an empty key.
            var gapItemGroups = varnames.GroupBy(name => GetNodeName(name)).ToList();
            if (gapItemGroups.Count == 1)
            {
                // if the group key is empty, then this is a leaf
                if (gapItemGroups[0].Key.Length == 0)
                {
                    return;
                }
            }

            VarsList.Clear();
            for (var i = 0; i < gapItemGroups.Count; i++)
            {
                if (gapItemGroups[i].Key.Length == 0)
                {
                    continue;
                }
                VarsList.Add(new ControlVarTreeItemViewModel(gapItemGroups[i].Key, this, gapItemGroups[i].ToList()));
            }
        }

        /// <summary>
        /// Gets the current item nodes name and sets Pathname to it.  This is called
        ///    from constructor, so uses the Constructor args, because class properties are not yet
        ///    constructed at this phase of parsing.
        ///  Prefixes the parent's path name to give a fully qualified path name.
        /// </summary>
        /// <returns></returns>
        private void SetPathName()
        {
            if (Parent != null)
            {
                // Children get the parent path plus '.' and their own name.
                PathName = Parent.PathName + "." + DisplayName;
            }
            else
            {
                PathName = DisplayName;
            }
        }

        /// <summary>
        /// Gets the current item nodes path name
        /// </summary>
        /// <returns></returns>
        private string GetCurrentPathName()
        {
            var curName = "";
            if (Parent != null)
            {
                curName = Parent.PathName + ".";
            }

            curName += DisplayName;
            return curName;
        }

        /// <summary>
        /// Gets the current item nodes name
        /// </summary>
        /// <param name="varname">var name to get next item name from</param>
        /// <returns>Current item nodes name</returns>
        private string GetNodeName(string varname)  // varname e.g. "root.main.section"
        {
            var currentKeyName = GetCurrentPathName();

            var retStr = "";

            // A name equal to the current path is a leaf and yields the empty key.
            if (varname.Equals(currentKeyName, StringComparison.CurrentCultureIgnoreCase))
            {
                retStr = "";
            }
            else if (varname.Contains(currentKeyName))  //must have "root."
            {
                // Removes the current path and the dot after it. For example, under "Motor",
                // "Motor.Temp.Max" becomes "Temp.Max" and yields "Temp".
                var tmpname = varname.Remove(0, currentKeyName.Length + 1); // +1 to remove '.'
                if (tmpname.IndexOf(".", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    retStr = tmpname.Substring(0, tmpname.IndexOf(".", StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    retStr = tmpname;  //leaf node
                }
            }
            return retStr;
        }
        #endregion
    }
}
