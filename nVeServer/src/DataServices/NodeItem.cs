/*
 * Holds one node's identity and its configuration as a list of named sections, each with named
 * settings. It also gives node types a shared set of virtual startup accessors whose base versions
 * return empty, false or zero defaults, or log a reminder and do nothing. GetAllNodeSettings fills
 * the sections through the config data service. GetSetting, GetSettingBool and UpdateSetting then
 * read and change those values in memory by section and setting name, ignoring case.
 * LoadNodeSettings and UpdateNodeSettings fix the order in which the override and startup steps
 * run and leave each step to subclasses, while starting and restarting go through the native layer
 * by NodeID.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using nVe.Utils;
using VWF;
using VWF.VWF_Common;
using VwfConstants = nVe.Utils.NveAppAttributes;

namespace nVe.DataServices
{
    /// <summary>
    /// Base node with no-op or default startup accessors; node types override the ones they
    /// support.
    /// </summary>
    public class NodeItem
    {
        /// <summary>
        /// Set by every constructor, and the copy constructor passes on the same reference.
        /// GetAllNodeSettings needs it to fetch section settings.
        /// </summary>
        protected IConfigDataService ConfigDataService { get; }

        #region NodeItem constructors

        /// <summary>
        /// Leaves NodeName, Description and XCfg null and NodeID at 0, so StartNode and RestartNode
        /// pass 0 until NodeID is assigned.
        /// </summary>
        public NodeItem(IConfigDataService cfgData)
        {
            ConfigDataService = cfgData;
        }

        /// <summary>
        /// NodeID is not taken here and stays 0 until assigned. NodeGAP is set to empty, the same
        /// value its initializer already gives.
        /// </summary>
        public NodeItem(IConfigDataService cfgData, string ndName, EvwNodeType ndType, string descr)
        {
            ConfigDataService = cfgData;
            NodeName = ndName;
            NodeType = ndType;
            Description = descr;
            NodeGAP = string.Empty;
        }
        // copy constructor
        public NodeItem(NodeItem ni)
        {
            // A null source throws ArgumentNullException before any member is read.
            if (ni == null)
            {
                throw new ArgumentNullException("ni");
            }

            ConfigDataService = ni.ConfigDataService;
            NodeID = ni.NodeID;
            NodeName = ni.NodeName;
            NodeType = ni.NodeType;
            Description = ni.Description;
            IOVarsCfgFile = ni.IOVarsCfgFile;
            GapVarsCfgFile = ni.GapVarsCfgFile;
            NodeGAP = ni.NodeGAP;
            XCfg = ni.XCfg;
            StartupArgs = ni.StartupArgs;
            // Only the list is new; the NodeSection objects are shared with the source node, so
            // settings changed on the copy also change the original.
            Sections = new Collection<NodeSection>(ni.Sections);
            NodeServerStatus = ni.NodeServerStatus;
            NodeAction = ni.NodeAction;
            LogDataPath = ni.LogDataPath;
        }
        #endregion NodeItem constructors


        #region NodeItem properties
        public uint NodeID { get; set; }
        public string NodeName { get; set; }
        public EvwNodeType NodeType { get; set; }

        /// <summary>
        /// The six listed node types get their own display labels, and any other value, including
        /// enum members added later, yields Undefined.
        /// </summary>
        public string NodeTypeString
        {
            get
            {
                string str;
                switch (this.NodeType)
                {
                    case EvwNodeType.vwNT_Gap:
                        str = "Gap";
                        break;
                    case EvwNodeType.vwNT_Control:
                        str = "User Control";
                        break;
                        
                    case EvwNodeType.vwNT_Control_EGD:
                        str = "EGD Control";
                        break;

                    case EvwNodeType.vwNT_Model_Embedded:
                        str = "Obtanix Model";
                        break;

                    case EvwNodeType.vwNT_Model_OS:
                        str = "External Model";
                        break;

                    case EvwNodeType.vwNT_Model_EGD:
                        str = "EGD Model";
                        break;

                    default:
                        str = "Undefined";
                        break;
                }
                return str;
            }
        }
        public string Description { get; set; }
        public string StartupArgs { get; set; } = string.Empty;
        public string NodeGAP { get; set; } = string.Empty;
        public string IOVarsCfgFile { get; set; } = string.Empty;
        public string GapVarsCfgFile { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the other string settings, XCfg has no initializer, so it is null unless a
        /// constructor or caller sets it.
        /// </summary>
        public string XCfg { get; set; }
        /// <summary>
        /// The property is get-only, so callers add or remove sections on this one list.
        /// GetSetting, UpdateSetting and GetAllNodeSettings scan it in order.
        /// </summary>
        public Collection<NodeSection> Sections { get; } = new System.Collections.ObjectModel.Collection<NodeSection>();

        public nVe.Notifications.NdMsg.EStatus NodeServerStatus { get; set; }
        public NodeAction NodeAction { get; set; }
        public string LogDataPath { get; set; } = string.Empty;

        #endregion NodeItem properties

        //! -- Implement to request startup data from server
        public virtual bool GetNodeStartComs()
        {
            // Every base Get accessor below returns a fixed default of false, an empty string, 0
            // or "0". A Set accessor that a node type does not override discards the value, so a
            // later Get still returns the default.
            return false;
        }

        //! -- Implement to save startup data on server
        public virtual void SetNodeStartComs(bool nodeStartComs)
        {
        }
        //! -- Implement to request startup data from server
        public virtual bool GetNodeDisableGapVars()
        {
            return false;
        }

        //! -- Implement to save startup data on server
        public virtual void SetNodeDisableGapVars(bool nodeNodeDisableGapVars)
        { }


        public virtual string GetNodeDll()
        {
            return "";
        }

        public virtual void SetNodeDll(string dll)
        {
        }

        public virtual string GetNodeIOXls()
        {
            return "";
        }
        public virtual void SetNodeIOXls(string nodeIOXls)
        {
        }
        public virtual bool GetNodeStartAT()
        {
            return false;
        }
        public virtual void SetNodeStartAT(bool startAT)
        {
        }

        public virtual string GetNodeVarUpdateRate()
        {
            // The base rate is the text "0" rather than an empty string, so parsing it as a number
            // yields zero instead of a format error.
            return "0";
        }
        public virtual void SetNodeVarUpdateRate(string updateRate)
        { }

        public virtual string GetNodeIPs()
        {
            return "";
        }
        public virtual void SetNodeIPs(string nodeIPs)
        { }

        public virtual int GetNodeControlInstance()
        {
            return 0;
        }
        public virtual void SetNodeControlInstance(int nValue)
        { }
        #region these are used for the talking model EGD setting

        public virtual bool GetNodeManualStart()
        {
            return false;
        }
        public virtual void SetNodeManualStart(bool NodeManualStart)
        { }

        public virtual string GetNodeIP()
        {
            return "";
        }
        public virtual void SetNodeIP(string nodeIP)
        {
        }

        public virtual bool GetNodeTimeSync()
        {
            return false;
        }
        public virtual void SetNodeTimeSync(bool nodeTimeSync)
        { }

        public virtual bool GetNodeStartComsDefault()
        {
            return false;
        }
        public virtual void SetNodeStartComsDefault(bool nodeStartComsDefault)
        {
        }

        public virtual int GetNodeRate()
        {
            return 0;
        }
        public virtual void SetNodeRate(int nodeRate)
        {
        }

        public virtual int GetNodeModelNumber()
        {
            return 0;
        }
        public virtual void SetNodeModelNumber(int nodeModelNumber)
        {
        }

        public virtual int GetNodeConsTimeout()
        {
            return 0;
        }
        public virtual void SetNodeConsTimeout(int nodeConsTimeout)
        { }

        public virtual string GetNodeModelExe()
        {
            return "";
        }
        public virtual void SetNodeModelExe(string NodeModelExe)
        { }

        public virtual string GetNodeModelExeArguments()
        {
            return "";
        }
        public virtual void SetNodeModelExeArguments(string NodeModelExe)
        {
        }

        public virtual string GetNodeProdID()
        {
            return "";
        }
        public virtual void SetNodeProdID(string NodeProdID)
        {
        }

        public virtual string GetNodeConsID()
        {
            return "";
        }
        public virtual void SetNodeConsID(string NodeConsID)
        { }

        public virtual string GetNodeModelIP()
        {
            return "";
        }
        public virtual void SetNodeModelIP(string NodeModelIP)
        { }

        public virtual string GetNodeControlIP()
        {
            return "";
        }
        public virtual void SetNodeControlIP(string nodeControlIP)
        {
        }

        public virtual string GetNodeEgdDefinition()
        {
            return "";
        }
        public virtual void SetNodeEgdDefinition(string NodeEgdDefinition)
        { }
        #endregion
        ////////////// Methods ////////////////////////
        public virtual void SetInternalMode()
        {  }
        /// <summary>
        /// Both mode switches do nothing in the base class.
        /// </summary>
        public virtual void SetExternalMode()
        { }

        /// <summary>
        /// Splitting with RemoveEmptyEntries drops runs of spaces, and every whole token exactly
        /// equal to flag, compared case-sensitively, is removed. For example "-a  -b -a" with flag
        /// "-a" gives "-b", while a token "-ab" stays. args must not be null.
        /// </summary>
        protected static string RemoveStartupArg(string args, string flag)
        {
            var parts = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Rejoining uses single spaces, so even input without the flag comes back normalized:
            // "x   y" becomes "x y".
            return string.Join(" ", Array.FindAll(parts, p => p != flag));
        }

        public virtual void GetAllNodeSettings()
        {
            int nSections = Sections.Count;
            // Each section not yet loaded is fetched once and marked loaded before the fetch; the
            // first error stops the loop and leaves later sections unloaded.
            if (nSections <= 0)
            {
                return;
            }
            for (int i = 0; i < nSections; i++)
            {
                NodeSection section = Sections[i];
                if (section.SectionSettingsLoaded)
                {
                    continue;
                }
                // The flag is set before the fetch, so a section whose fetch fails stays marked as
                // loaded and is skipped on later calls.
                section.SectionSettingsLoaded = true;
                // The service reports failure by returning an NveException rather than throwing,
                // and any non-null result is treated as failure.
                NveException error = ConfigDataService.GetNodeSettings(ref section);
                if (error != null)
                {
                    // The error is handled here and the method returns void, so a caller gets no
                    // result saying the load stopped early.
                    NveException.HandleCfgDataException(error);
                    return;
                }
            }
        }

        public void LoadNodeSettings()
        {
            // Order: override arguments first, then the startup section, then the port set reload.
            LoadStartupOvrSettings(); // StartupArgs
            LoadStartupSettingsFromXcf(); // dll, gap, update rate
            // The base version of this step is empty, so for node types that do not override it
            // only the first two steps have any effect.
            LoadPortSetSettingsFromXcf();
        }

        
        public void LoadPortSetSettings()
        {
            // Runs only the port set step, without the override and startup steps that
            // LoadNodeSettings runs first.
            LoadPortSetSettingsFromXcf();
        }
        //! -- Implement to request startup data from server
        public virtual void LoadStartupSettingsFromXcf()
        {
            // The base version only logs a warning through the native layer and loads nothing.
            NativeMethodAccessors.NLogW("TO DO -- provide LoadStartupSettingsFromXcf override for node type");
        }

        public virtual void LoadPortSetSettingsFromXcf()
        {
            // This only applies to gap type node hence the implementation of this is in gap 
        }
        //! -- Implement to request startup data from server

        public virtual void LoadStartupOvrSettings()
        {
            NativeMethodAccessors.NLogW("TO DO -- provide LoadStartupOvrSettings override for node type");
        }

        public virtual Collection<NodeSetting> GetStartupSettings()
        {
            NativeMethodAccessors.NLogW("TO DO -- provide GetNodeStartupSettings override for node type");
            // The base returns null rather than an empty collection, so callers must check for
            // null before iterating.
            return null;
        }

        public virtual bool UpdateNodeSettings()
        {
            // Both updates always run; there is no early exit when the first one fails.
            bool ok1 = UpdateNodeOverrideSettings();
            bool ok3 = UpdateNodeStartupSettings();

            // With the base versions both updates return false, so the result is false unless a
            // node type overrides both.
            return ok1 && ok3;
        }


        public virtual bool UpdateNodeOverrideSettings()
        {
            NativeMethodAccessors.NLogW("TO DO -- provide UpdateNodeStartupSettings override for node type");
            return false;
        }

        public virtual bool UpdateNodeStartupSettings()
        {
            NativeMethodAccessors.NLogW("TO DO -- provide UpdateNodeStartupSettings override for node type");
            return false;
        }

        public virtual string GetConfigPath()
        {
            NativeMethodAccessors.NLogW("TO DO -- provide GetConfigPath override for node type");
            return string.Empty;
        }

        public virtual bool StartNode()
        {
            // Starts the node by NodeID through the native layer and passes its result straight
            // back. Sections play no part in it.
            return NativeMethodAccessors.StartNode(NodeID);
        }

        public virtual bool RestartNode()
        {
            return NativeMethodAccessors.RestartNode(NodeID);
        }

        public virtual void SetViewGapConfigFileName(string strBaseName)
        {
            NativeMethodAccessors.NLogW("TO DO -- provide SetViewGapConfigFileName override for node type");
        }

        public virtual void SetViewIOConfigFileName(string strBaseName)
        {
            NativeMethodAccessors.NLogW("TO DO -- provide SetViewIOConfigFileName override for node type");
        }

        #region helpers
        // support for the common properties with a string type reprn.
        protected string GetSetting(string section, string setting, ref NveException nvex)
        {
            // val stays empty when nothing matches, so the return alone can't tell a missing
            // setting from one stored as empty; check nvex.
            string val = string.Empty;
            bool ok = false;
            // nvex is cleared on entry, so an error left from an earlier call does not survive a
            // successful lookup.
            nvex = null;
            int nSections = Sections.Count;
            if (nSections > 0)
            {
                for (int i = 0; i < nSections; i++)
                {
                    // Section and setting names are matched ignoring case, and the first match
                    // wins.
                    if (string.Equals(Sections[i].SectionName, section, StringComparison.InvariantCultureIgnoreCase))
                    {
                        int nSettings = Sections[i].Settings.Count;
                        if (nSettings > 0)
                        {
                            for (int j = 0; j < nSettings; j++)
                            {
                                if (string.Compare(setting, Sections[i].Settings[j].SettingName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    val = Sections[i].Settings[j].Value;
                                    ok = true;
                                    break;
                                }
                            }
                        }
                        // If a section of that name lacks the setting, the search goes on to later
                        // sections with the same name, for example a second "startup" section.
                        if (ok)
                        {
                            break;
                        }
                    }
                }
            }
            if (!ok)
            {
                // A missing setting gives an empty value together with this error; the caller
                // decides whether to report it.
                nvex = new NveException("setting: " + setting + " not found in section: " + section + " for node: " + NodeName);
            }
            return val;
        }

        protected bool GetSettingBool(string section, string setting, ref NveException nvex)
        {
            // A local error holder is used so the caller's nvex is assigned only when the setting
            // is missing. On success it keeps whatever value it had, so callers should start it as
            // null.
            NveException nvexl = null;
            string value = GetSetting(section, setting, ref nvexl);
            if (nvexl != null)
            {
                nvex = nvexl;
                return false;
            }
            // Any value that contains Y, T or 1 counts as true. For example "yes", "TRUE" and "10"
            // are true, while "0" and "no" are false.
            value = value.ToUpperInvariant();
            // Values with none of those letters are false, for example "FALSE", "OFF" or an empty
            // string.
            if (value.Contains("Y") || value.Contains("T") || value.Contains("1"))
            {
                return true;
            }
            return false;
        }

        protected bool UpdateSetting(string section, string setting, string newValue)
        {
            bool updated = false;
            int nSections = Sections.Count;
            if (nSections <= 0)
            {
                // A setting that is not present is never added; the call simply returns false.
                return updated;
            }
            for (int i = 0; i < nSections; i++)
            {
                // Matching works as in GetSetting: names are compared ignoring case, the first
                // section holding the setting wins, and only that one setting changes.
                if (string.Equals(Sections[i].SectionName, section, StringComparison.InvariantCultureIgnoreCase))
                {
                    int nSettings = Sections[i].Settings.Count;
                    if (nSettings > 0)
                    {
                        for (int j = 0; j < nSettings; j++)
                        {
                            if (string.Compare(setting, Sections[i].Settings[j].SettingName, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // Only the in-memory value changes here; nothing is sent through
                                // ConfigDataService.
                                Sections[i].Settings[j].Value = newValue;
                                updated = true;
                                break;
                            }
                        }
                    }
                    if (updated)
                        break;
                }
            }

            return updated;
        }
        // support for the data setting
        protected bool UpdateSetting(string section, string setting, bool newValue)
        {
            // Booleans are stored as "1" or "0", and GetSettingBool reads both back correctly.
            return newValue ? UpdateSetting(section, setting, "1") : UpdateSetting(section, setting, "0");
        }
        #endregion

    }
}
