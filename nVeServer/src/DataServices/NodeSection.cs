/*
 * Holds one config section of a node, identified by node ID, section number and name, with a
 * settings list that NodeItem searches by name. NodeID can only be set through the constructor.
 */
using System.Collections.ObjectModel;

namespace nVe.DataServices
{
    /// <summary>
    /// A named config section of one node; SectionSettingsLoaded guards against fetching its
    /// settings more than once.
    /// </summary>
    public class NodeSection
    {
        /// <summary>
        /// NodeItem compares section names ignoring case, so a section named "Startup" would also
        /// match this value there.
        /// </summary>
        public const string SECTION_NAME_STARTUP = "startup";

        #region NodeSection constructors
        public NodeSection(uint nid, uint sectionNumber, string sectionName)
        {
            NodeID = nid;
            SectionNumber = sectionNumber;
            SectionName = sectionName;
        }

        public uint NodeID { get; private set; }
        #endregion

        #region NodeSection  properties
        public uint SectionNumber { get; set; }
        public string SectionName { get; set; } = string.Empty;
        /// <summary>
        /// Starts false. NodeItem.GetAllNodeSettings sets it before fetching, so the section is not
        /// fetched again.
        /// </summary>
        public bool SectionSettingsLoaded { get; set; } = false;
        public Collection<NodeSetting> Settings { get; } = new System.Collections.ObjectModel.Collection<NodeSetting>();
        #endregion
    }
}
