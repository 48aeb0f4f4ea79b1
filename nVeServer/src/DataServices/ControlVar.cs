/*
 * Wraps one control variable for display and binding, built either from a GAP variable or from an
 * I/O variable whose kind the caller supplies. Only VarValue raises a change notification. The
 * other properties are plain auto-properties, so edits to them do not refresh bound views.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using nVe.Node;
using System;

namespace nVe.DataServices
{
    /// <summary>
    /// ControlVar
    /// </summary>
    public class ControlVar : ObservableObject
    {
        public EnControlVar EVarType { get; set; } = EnControlVar.NOT_SET;
        public int Index { get; set; } = -1;
        public string VarName { get; set; } = "";
        public string VarType { get; set; } = "";
        public string Comment { get; set; } = "";
        public string Description { get; set; } = "";
        public string Extra { get; set; } = "";

        public ControlVar()
        {
        }

        /// <summary>
        /// A null gvar leaves every default in place: Index -1, EVarType NOT_SET, NodeID 0 and
        /// empty strings.
        /// </summary>
        public ControlVar(GapVar gvar)
        {
            if (gvar != null)
            {
                NodeID = gvar.NodeID;
                Index = gvar.Index;
                VarName = gvar.VarName;
                VarType = gvar.VarType;
                // Assigning the backing field skips the setter, so no change notification is
                // raised during construction.
                _varValue = gvar.VarValue;
                EVarType = EnControlVar.GAP;
            }
        }

        public ControlVar(IOVar iovar, EnControlVar type)
        {
            if (iovar != null)
            {
                NodeID = iovar.NodeID;
                Index = iovar.Index;
                VarName = iovar.VarName;
                VarType = iovar.VarType;
                _varValue = iovar.VarValue;
                // Unlike the GAP constructor, the variable kind comes from the caller rather than
                // being fixed.
                EVarType = type;
            }
        }

        public uint NodeID { get; set; }

        //	TRUE if variable should be tunable	
        public bool IsTunable { get; set; }

        //	TRUE if variable should have LOGGING enabled
        public bool IsLogging { get; set; }

        /// <summary>
        /// String flag for screen display
        /// </summary>
        public string IsTunableString
        {
            // Gives "*" when IsTunable is true and an empty string otherwise.
            get
            {
                if (IsTunable)
                {
                    return "*";
                }
                else
                {
                    return "";
                }
            }
        }

        private string _varValue = string.Empty;
        public string VarValue
        {
            get { return _varValue; }
            set
            {
                // Setting the same text again returns early, so bound views are notified only on
                // an actual change.
                if (_varValue == value)
                    return;
                _varValue = value;
                OnPropertyChanged("VarValue");
            }
        }
        
        /// <summary>
        /// The base version always reports false without reading IsTunable, and derived types may
        /// override it.
        /// </summary>
        public virtual bool GetTunableFlag()
        {
            return false;
        }
    }
}
