/*
 * Models a node of type VE_TYPE_EVWB whose configuration lives in a "startup" section of its
 * settings, so every typed getter and setter maps to one named key such as "node_ip" or
 * "cons_timeout". Each value is cached in a private field: setters write to the section only when
 * the value changes, and getters reread the section unless the node has no sections, in which case
 * they return the cache untouched. Changed startup settings are pushed one by one through
 * NativeMethodAccessors.ChangeNodeCfgSetting and then persisted with SaveProjectNode. Override
 * arguments take a separate path, through a project-level node setting that SaveProject persists.
 */
using nVe.Notifications;
using nVe.Utils;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using VWF;
using VWF.VWF_Common;


namespace nVe.DataServices
{

    public class EgdModelNode : NodeItem
    {

        #region Attributes

        /// <summary>
        /// Cached values for the getters and setters below; the time-sync and start-comms getters
        /// overwrite their fields with fixed values instead of reading a setting.
        /// </summary>
        private bool _nodeTimeSync;
        private bool _nodeStartComs;
        private int _nodeRate;
        private int _nodeModelNumber;
        private int _nodeConsTimeout;
        /// <summary>
        /// String caches start as "" rather than null, so a getter on a node with no sections
        /// returns an empty string.
        /// </summary>
        private string _nodeEgdDefinition = "";
        private string _nodeIP = "";
        private string _nodeProdID = "";
        private string _nodeConsID = "";
        private string _nodeModelIP = "";

        #endregion
        #region Constructors

        public EgdModelNode(IConfigDataService cfgData) : base(cfgData)
        {
            // The base constructor does not receive a type here, so it is set afterwards; the
            // overload below passes the same type straight to the base.
            NodeType = EvwNodeType.VE_TYPE_EVWB;
        }

        public EgdModelNode(IConfigDataService cfgData, string name, string description) :
            base(cfgData, name, EvwNodeType.VE_TYPE_EVWB, description)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="EgdModelNode"/> class.
        /// </summary>
        /// <param name="ni">The item.</param>
        public EgdModelNode(NodeItem ni) : base(ni)
        {
            if (ni == null)
            {
                throw new ArgumentNullException(nameof(ni));
            }

            // Copies the source node's EGD definition through the setter. Field initialisers run
            // before the constructor body, so the cache is already "" and an empty source
            // definition writes nothing; a non-empty one is written to the "startup" section.
            SetNodeEgdDefinition(ni.GetNodeEgdDefinition());
        }
        #endregion

        #region NodeItem Overrides -
        public override void LoadStartupSettingsFromXcf()
        {
            int cntSections = Sections.Count;
            if (cntSections > 0)
            {
                for (int ix = 0; ix < cntSections; ix++)
                {
                    NodeSection section = Sections[ix];
                    // Only a "startup" section that is not yet loaded is fetched. Because the flag
                    // is raised before GetNodeSettings, a section whose load reported an error
                    // still counts as loaded, so neither this method nor GetStartupSettings
                    // fetches it again.
                    if (section.SectionName == "startup" && !section.SectionSettingsLoaded)
                    {
                        section.SectionSettingsLoaded = true;  // Assume we succeed
                        // The section is passed by ref so the service can fill it; any error comes
                        // back as a return value rather than an exception.
                        NveException err = ConfigDataService.GetNodeSettings(ref section);
                        if (err != null)
                        {
                            NveException.HandleCfgDataException(err, true);
                        }
                        // Only the first section named "startup" is considered, even if later ones
                        // exist.
                        break;
                    }
                }
            }
        }

        public override void LoadStartupOvrSettings()
        {
            // Falls back to "" when the project has no value stored for this node.
            StartupArgs = ConfigDataService.GetProjectNodeSetting(NodeID, "nve_startup_arguments", "");
        }

        /// <summary>
        /// Gets the startup settings.
        /// </summary>
        /// <returns></returns>
        public override Collection<NodeSetting> GetStartupSettings()
        {
            //  Check if we have actual loaded settings
            LoadStartupSettingsFromXcf();
            // Stays null when no section is named "startup", so callers must handle a null
            // collection; a startup section whose load failed is still returned, because it is
            // flagged as loaded.
            Collection<NodeSetting> settings = null;
            int cntSections = Sections.Count;
            if (cntSections > 0)
            {
                for (int ix = 0; ix < cntSections; ix++)
                {
                    if (Sections[ix].SectionName == "startup" && Sections[ix].SectionSettingsLoaded)
                    {
                        settings = Sections[ix].Settings;
                        break;
                    }
                }
            }
            return settings;
        }

        public override bool UpdateNodeOverrideSettings()
        {
            bool isOk = true;
            // Both the setting update and the project save are attempted even if the first reports
            // an error. isOk reflects only the callbacks that have run by the time the method
            // returns.
            ConfigDataService.UpdateProjectNodeSetting(NodeID, "nve_startup_arguments", StartupArgs,
                (err) =>
                {
                    if (err != null)
                    {
                        NveException.HandleCfgDataException(err, true);
                        isOk = false;
                    }
                }
            );
            ConfigDataService.SaveProject((err) =>
            {
                if (err != null)
                {
                    NveException.HandleCfgDataException(err, true);
                    isOk = false;
                }
            }
            );
            return isOk;
        }

        public override bool UpdateNodeStartupSettings()
        {
            // Update key/value pairs in node's underlying XCF file
            int nOK = 1;

            string val = string.Empty;
            string section = string.Empty;
            string name = string.Empty;

            int cntSections = Sections.Count;
            if (cntSections > 0)
            {
                for (int ix = 0; ix < cntSections; ix++)
                {
                    // Every setting in every section is written, not only those in "startup".
                    section = Sections[ix].SectionName;
                    int cntSettings = Sections[ix].Settings.Count;
                    if (cntSettings > 0)
                    {
                        for (int jx = 0; jx < cntSettings; jx++)
                        {
                            val = Sections[ix].Settings[jx].Value;
                            name = Sections[ix].Settings[jx].SettingName;
                            // A failed change call makes this method return false.
                            if (!NativeMethodAccessors.ChangeNodeCfgSetting(NodeID, section, name, val))
                            {
                                nOK = 0;
                                // This break leaves only the inner loop, so settings in later
                                // sections are still written after a failure.
                                break;
                            }
                        }
                    }
                }
            }

            // The node is saved even when a setting change failed, so the settings written before
            // the failure are persisted.
            ConfigDataService.SaveProjectNode(NodeID, (err) =>
            {
                 if (err != null)
                 {
                     NveException.HandleCfgDataException(err, true);
                     nOK = 0;
                 }
             }
            );
            return (nOK == 1 ? true : false);
        }

        public override string GetNodeEgdDefinition()
        {
            NveException nveErr = null;
            // Typical getter pattern: with no sections the cache is returned. Otherwise settings
            // are loaded and the value is read again. An error is reported through
            // HandleCfgDataException, but whatever GetSetting returned is still cached and
            // returned.
            if (Sections.Count == 0)
            {
                return _nodeEgdDefinition;
            }
            LoadNodeSettings();
            _nodeEgdDefinition = GetSetting("startup", "egd_definition", ref nveErr);
            if (nveErr != null)
            {
                NveException.HandleCfgDataException(nveErr, true);
            }
            return _nodeEgdDefinition;
        }

        public override void SetNodeEgdDefinition(string nodeEgdDefinition)
        {
            // Typical setter pattern: an equal value returns early, and a changed one updates both
            // the cache and the "startup" setting.
            if (_nodeEgdDefinition == nodeEgdDefinition)
            {
                return;
            }

            _nodeEgdDefinition = nodeEgdDefinition;
            UpdateSetting("startup", "egd_definition", _nodeEgdDefinition);
        }

        public override string GetNodeIP()
        {
            NveException nveErr = null;
            if (Sections.Count == 0)
            {
                return _nodeIP;
            }
            LoadNodeSettings();
            _nodeIP = GetSetting("startup", "node_ip", ref nveErr);
            if (nveErr != null)
            {
                NveException.HandleCfgDataException(nveErr, true);
            }
            return _nodeIP;
        }

        public override void SetNodeIP(string nodeIP)
        {
            if (_nodeIP == nodeIP)
            {
                return;
            }

            _nodeIP = nodeIP;
            UpdateSetting("startup", "node_ip", _nodeIP);
        }

        public override string GetNodeProdID()
        {
            NveException nveErr = null;
            if (Sections.Count == 0)
            {
                return _nodeProdID;
            }
            LoadNodeSettings();
            _nodeProdID = GetSetting("startup", "producer_id", ref nveErr);
            if (nveErr != null)
            {
                NveException.HandleCfgDataException(nveErr, true);
            }
            return _nodeProdID;
        }

        public override void SetNodeProdID(string nodeProdID)
        {
            if (_nodeProdID == nodeProdID)
            {
                return;
            }

            _nodeProdID = nodeProdID;
            UpdateSetting("startup", "producer_id", _nodeProdID);
        }

        public override string GetNodeConsID()
        {
            NveException nveErr = null;
            if (Sections.Count == 0)
            {
                return _nodeConsID;
            }
            LoadNodeSettings();
            _nodeConsID = GetSetting("startup", "consumer_id", ref nveErr);
            if (nveErr != null)
            {
                NveException.HandleCfgDataException(nveErr, true);
            }
            return _nodeConsID;
        }

        public override void SetNodeConsID(string nodeConsID)
        {
            if (_nodeConsID == nodeConsID)
            {
                return;
            }

            _nodeConsID = nodeConsID;
            UpdateSetting("startup", "consumer_id", _nodeConsID);
        }

        public override string GetNodeModelIP()
        {
            NveException nveErr = null;
            if (Sections.Count == 0)
            {
                return _nodeModelIP;
            }
            LoadNodeSettings();
            _nodeModelIP = GetSetting("startup", "model_ip", ref nveErr);
            if (nveErr != null)
            {
                NveException.HandleCfgDataException(nveErr, true);
            }
            return _nodeModelIP;
        }

        public override void SetNodeModelIP(string nodeModelIP)
        {
            if (_nodeModelIP == nodeModelIP)
            {
                return;
            }

            _nodeModelIP = nodeModelIP;
            UpdateSetting("startup", "model_ip", _nodeModelIP);
        }

        public override bool GetNodeTimeSync()
        {
            // Always reports false, whatever "time_sync" holds; the setter below still writes the
            // key.
            _nodeTimeSync = false;
            return _nodeTimeSync;
        }

        public override void SetNodeTimeSync(bool nodeTimeSync)
        {
            if (_nodeTimeSync == nodeTimeSync)
            {
                return;
            }

            _nodeTimeSync = nodeTimeSync;
            // Passes a bool rather than a string, so a different UpdateSetting overload handles
            // the conversion.
            UpdateSetting("startup", "time_sync", _nodeTimeSync);
        }

        public override bool GetNodeStartComs()
        {
            // Always reports true, and the matching setter ignores its argument.
            _nodeStartComs = true;
            return _nodeStartComs;
        }

        public override void SetNodeStartComs(bool nodeStartComs)
        {
            // cannot set
        }

        public override int GetNodeRate()
        {
            NveException nveErr = null;
            if (Sections.Count == 0)
            {
                return _nodeRate;
            }
            LoadNodeSettings();
            string ans = GetSetting("startup", "node_rate", ref nveErr);
            if (nveErr != null)
            {
                NveException.HandleCfgDataException(nveErr, true);
            }
            // The parse runs even after a reported error. For example, "250" gives 250 and a null
            // string gives 0, while a non-numeric value makes Convert.ToInt32 throw a
            // FormatException.
            _nodeRate = Convert.ToInt32(ans, CultureInfo.InvariantCulture);
            return _nodeRate;
        }

        public override void SetNodeRate(int nodeRate)
        {
            if (_nodeRate == nodeRate)
            {
                return;
            }

            _nodeRate = nodeRate;
            // "{0}" produces the plain digits of the int, for example 100 becomes "100", which
            // matches the invariant parse in the getter.
            UpdateSetting("startup", "node_rate", string.Format("{0}", _nodeRate));
        }

        public override int GetNodeModelNumber()
        {
            NveException nveErr = null;
            if (Sections.Count == 0)
            {
                return _nodeModelNumber;
            }
            LoadNodeSettings();
            string ans = GetSetting("startup", "node_model_number", ref nveErr);
            if (nveErr != null)
            {
                NveException.HandleCfgDataException(nveErr, true);
            }
            _nodeModelNumber = Convert.ToInt32(ans, CultureInfo.InvariantCulture);
            return _nodeModelNumber;
        }

        public override void SetNodeModelNumber(int nodeModelNumber)
        {
            if (_nodeModelNumber == nodeModelNumber)
            {
                return;
            }

            _nodeModelNumber = nodeModelNumber;
            UpdateSetting("startup", "node_model_number", string.Format("{0}", _nodeModelNumber));
        }

        public override int GetNodeConsTimeout()
        {
            NveException nveErr = null;
            if (Sections.Count == 0)
            {
                return _nodeConsTimeout;
            }
            LoadNodeSettings();
            string ans = GetSetting("startup", "cons_timeout", ref nveErr);
            if (nveErr != null)
            {
                NveException.HandleCfgDataException(nveErr, true);
            }
            _nodeConsTimeout = Convert.ToInt32(ans, CultureInfo.InvariantCulture);
            return _nodeConsTimeout;
        }

        public override void SetNodeConsTimeout(int nodeConsTimeout)
        {
            if (_nodeConsTimeout == nodeConsTimeout)
            {
                return;
            }

            _nodeConsTimeout = nodeConsTimeout;
            UpdateSetting("startup", "cons_timeout", string.Format("{0}", _nodeConsTimeout));
        }

        /// <summary>
        /// Gets the EVWS config file path.
        /// </summary>
        /// <returns>EVWS configuration file path.</returns>
        public override string GetConfigPath()
        {
            // Startup settings are loaded first so that XCfg reflects the node's configuration.
            // When XCfg is empty, the project path is used; otherwise the result is the directory
            // containing that file, as resolved by FileInfo.
            LoadStartupSettingsFromXcf();
            string configPath = NveAppAttributes.ProjectPath;
            if (XCfg.Length > 0)
            {
                configPath = new FileInfo(XCfg).DirectoryName;
            }

            return configPath;
        }
        #endregion
    }
}
