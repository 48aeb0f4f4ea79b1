/*
 * Describes a project: location, name, description, option flags and its NodeItems collection,
 * with queries over the node types. The two constructors without a path set Location to the
 * project path. Only the single-argument one sets EmptyProject, and only when the name equals
 * ProjectEmpty.
 */
using System;
using System.Collections.ObjectModel;
using VWF.VWF_Common;
using VwfConstants = nVe.Utils.NveAppAttributes;


namespace nVe.DataServices
{
    public class ProjectItem
    {
        #region ProjectItem constructors

        public ProjectItem(string name)
        {
            Location = VwfConstants.ProjectPath;
            Name = name;
            Description = "";
            if (name == VwfConstants.ProjectEmpty)
            {
                EmptyProject = true;
            }
        }

        public ProjectItem(String name, String descr)
        {
            Location = VwfConstants.ProjectPath;
            Name = name;
            Description = descr;
        }

        public ProjectItem(String name, String path, String descr)
        {
            Location = path;
            Name = name;
            Description = descr;
        }

        #endregion ProjectItem constructors

        #region public properties on ProjectItem

        public string WelcomeImage { get; set; } = "";
        public string Location { get; set; }
        /// <summary>
        /// No constructor sets this, so it stays null until assigned.
        /// </summary>
        public string FilePath { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string ATPath { get; set; } = "";
        public bool EmptyProject { get; set; }
        public bool ValidateSpreadsheets { get; set; } = false;
        public bool RunAtFullSpeed { get; set; } = false;
        public bool StartPaused { get; set; }
        public bool StartATComms { get; set; }
        public bool OpenPrjNotes { get; set; }
        public bool CloseProjectOnShutdown { get; set; }
        public Collection<NodeItem> NodeItems { get; } = new System.Collections.ObjectModel.Collection<NodeItem>();

        #endregion public properties on ProjectItem

        #region public methods on ProjectItem

        public bool ProjectHasNodeofType(EvwNodeType eNdType)
        {
            foreach (NodeItem nodeItem in NodeItems)
            {
                // A null entry is skipped, because null?.NodeType is null and never equals a type.
                if (nodeItem?.NodeType == eNdType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null entry makes the result false, and an empty collection gives true. Gap and
        /// Control_EGD nodes alone give true; any other type gives false.
        /// </summary>
        public bool ProjectHasOnlyControlNodes()
        {
            foreach (NodeItem nodeItem in NodeItems)
            {
                if (nodeItem == null)
                {
                    return false;
                }
                EvwNodeType eNdTyp = nodeItem.NodeType;
                if (eNdTyp != EvwNodeType.vwNT_Gap && eNdTyp != EvwNodeType.vwNT_Control && eNdTyp != EvwNodeType.vwNT_Control_EGD)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// True as soon as one node reports GetNodeManualStart; an empty collection gives false.
        /// </summary>
        public bool ProjectWaitsForModel()
        {
            foreach (NodeItem nodeItem in NodeItems)
            {
                if (nodeItem.GetNodeManualStart())
                {
                    return true;
                }
            }
            return false;
        }

        #endregion public methods on ProjectItem
    }
}
