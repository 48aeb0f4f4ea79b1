/*
 * Holds one named setting of a node's config section. Node, section and setting numbers are fixed
 * at construction, and text fields hold type, value, unit, default and range. All text properties
 * start as empty strings. The one-argument constructor leaves the section and setting numbers at
 * zero.
 */
using System;

namespace nVe.DataServices
{
    public class NodeSetting
    {
        #region NodeSetting constructors
        public NodeSetting(uint nid, uint sectionNum, uint settingNum, string settingName)
        {
            SettingName = settingName;
            SettingNumber = settingNum;
            SectionNumber = sectionNum;
            NodeID = nid;
        }
        public NodeSetting(uint nid)
        {
            NodeID = nid;
        }
        #endregion NodeSetting constructors

        public uint NodeID { get; private set; }
        public string AppName { get; set; } = "";
        public uint SectionNumber { get; private set; }
        public string SectionName { get; set; } = "";
        public uint SettingNumber { get; private set; }
        public string SettingName { get; set; } = "";
        public string Type { get; set; } = "";
        public string Desc { get; set; } = "";
        public string Value { get; set; } = "";
        public string Unit { get; set; } = "";
        public string DefValue { get; set; } = "";
        public string MinVal { get; set; } = "";
        public string MaxVal { get; set; } = "";

    }
}
