using System;
using System.Collections.ObjectModel;
using System.Globalization;
using nVe.Utils;
using VWF;

namespace nVe.DataServices
{
    /// <summary>
    /// 
    /// EgdModelNode Class
    /// 
    ///	Used to manage the settings and attributes for EgdModel nodes
    /// 
    /// </summary>
    public class EgdModelNode : NodeItem
    {
        #region Private Fields
        // Private variables
        private bool  _nodeTimeSync;
        private bool  _nodeStartComs;
        private int	  _nodeRate;
        private int   _nodeModelNumber;
        private int   _nodeConsTimeout;
        private string _nodeEgdDefinition = "";
        private string _nodeIP = "";
        private string _nodeProdID = "";
        private string _nodeConsID = "";
        private string _nodeModelIP = "";
        #endregion

        #region Constructor
        /// <summary>
        /// Class constructor:  Pass only the configuration data service
        /// </summary>
        public EgdModelNode(IConfigDataService cfgData) : base(cfgData)
        { // EGD_Model
            // Only this constructor sets the node type here; the other passes it to the base
            // constructor instead.
            NodeType = VWF_Common.EvwNodeType.eEGDMODEL;
        }

        /// <summary>
        /// Class constructor that sets more initial values
        /// </summary>
        public EgdModelNode(IConfigDataService cfgData, string name, string description)
            : base(cfgData, name, VWF_Common.EvwNodeType.eEGDMODEL, description)
        {
        }

        /// <summary>
        /// Copy constructor: unlike the control node, only the EGD definition is copied beyond what
        /// the base constructor copies.
        /// </summary>
        public EgdModelNode(NodeItem ni) : base(ni)
        {
            // This check runs only after the base constructor has already received the same
            // argument.
            if (ni == null)
                throw new ArgumentNullException("ni");

            SetNodeEgdDefinition(ni.GetNodeEgdDefinition());
        }
        #endregion


        #region Startup Settings

        /// <summary>
        /// The startup settings can be quite complex with sections that may overlap.
        /// For example, the main section settings may be set by the core application
        /// based on section named "main" or "[this->NodeName]" both configured in
        /// the startup file.  This also applies to the IO settings which can be
        /// loaded by more than one I/O driver.
        /// </summary>
        public override void LoadStartupSettingsFromXcf()
        {
            // With no sections at all there is nothing to mark or load, and the call does nothing.
            int num = Sections.Count;
            if (num <= 0) return;

            for (int nn = 0; nn < num; nn++)
            {
                NodeSection ss = Sections[nn];
                if (ss.SectionName != NodeSection.SECTION_NAME_STARTUP) continue;
                // A section already marked as loaded is skipped, so repeated calls never reload
                // it.
                if (ss.SectionSettingsLoaded) continue;

                // The section is marked before the load so that a failing load is not retried.
                ss.SectionSettingsLoaded = true;

                NveException cfgEx = ConfigDataService.GetNodeSettings(ref ss);
                // After one good load the loop stops; any later startup sections are left for a
                // later call.
                if (cfgEx == null) break;

                // On an execption, just bail out
                NveException.HandleCfgDataException(cfgEx);
                // On a failed load the error is reported and the method ends; the section stays
                // marked as loaded.
                return;
            }
        }

        /// <summary>
        /// Override arguments come from the project file and are kept in StartupArgs until
        /// requested.
        /// </summary>
        public override void LoadStartupOvrSettings()
        {
            // Load previous saved startup args from project file
            // Save to this node instance, clients must request the settings via GetStartupSetting
            StartupArgs = ConfigDataService.GetProjectNodeSetting(NodeID, "nve_startup_arguments");
        }

        /// <summary>
        /// Get the ObservableCollection that contains the node startup settings.
        /// <returns>The <value>NodeSettingsCollection</value> the node is serialized on the main form.</returns>
        /// </summary>
        public override Collection<NodeSetting> GetStartupSettings()
        {
            // A startup section that is not yet loaded is loaded here; a node with no sections
            // gets null.
            LoadStartupSettingsFromXcf();

            // Null is returned when no startup section has been loaded.
            Collection<NodeSetting> ns = null;

            int num = Sections.Count;
            if (num > 0)
            {
                for (int nn = 0; nn < num; nn++)
                {
                    NodeSection ss = Sections[nn];
                    if (ss.SectionName != NodeSection.SECTION_NAME_STARTUP) continue;
                    if (!ss.SectionSettingsLoaded) continue;

                    // Return the NodeItem instance settings collection
                    ns = ss.Settings;
                    break;
                }
            }
            // The returned collection is the section's own list, so edits made through it change
            // this node's settings.
            return ns;
        }

        /// <summary>Update the nodes settings
        /// <returns> Return true on success, false on failure.</returns>
        /// </summary>
        /// <remarks>
        /// This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.  No persistence to project config.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node. There are two types of
        /// node settings:
        ///     1. Attributes that define the project file to load, i.e., NodeActionOut
        ///     2. Actual settings that define the overall behavior of the node, i.e., NodeID.
        /// 
        /// Any properties that need to be saved to the node settings must
        /// be of type NodeSetting.
        /// </remarks>
        public override bool UpdateNodeOverrideSettings()
        {
            // Either callback below can clear this flag.
            bool bSuccess = true;

            ConfigDataService.UpdateProjectNodeSetting(NodeID, "nve_startup_arguments", StartupArgs,
                err =>
                {
                    if (err != null)
                    {
                        NveException.HandleCfgDataException(err);
                        bSuccess = false;
                    }
                }
                );

            // The project is saved even when the update above failed.
            ConfigDataService.SaveProject(err =>
                {
                    if (err != null)
                    {
                        NveException.HandleCfgDataException(err);
                        bSuccess = false;
                    }
                }
            );

            return bSuccess;
        }

        public override bool UpdateNodeStartupSettings()
        {
            // This is cleared by a failed setting write or a failed save.
            int nOK = 1;            // Assume this method is implemented properly

            string setting_value = string.Empty;
            string setting_section = string.Empty;
            string setting_name = string.Empty;

            // Save the node setting(s) to XCF
            int num = Sections.Count;
            if (num > 0)
            {
                for (int nn = 0; nn < num; nn++)
                {
                    setting_section = Sections[nn].SectionName;
                    int num_vals = Sections[nn].Settings.Count;
                    if (num_vals > 0)
                    {
                        for (int mm = 0; mm < num_vals; ++mm)
                        {
                            setting_value = Sections[nn].Settings[mm].Value;
                            setting_name = Sections[nn].Settings[mm].SettingName;
                            // A failed write skips only the rest of this section; the next section
                            // is still written.
                            if (!VWF.NativeMethodAccessors.ChangeNodeCfgSetting(NodeID, setting_section, setting_name, setting_value))
                            {
                                nOK = 0;
                                break;
                            }
                        }
                    }
                }
            }

            // The node is saved even when some setting writes failed.
            ConfigDataService.SaveProjectNode(NodeID, err => {
                if (err != null)
                {
                    NveException.HandleCfgDataException(err);
                    nOK = 0;
                }
            });

            return (nOK == 1);
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override string GetNodeEgdDefinition()
        {
            NveException e = null;
            // Load the Node settings only if not already loaded from startup
            if (Sections.Count == 0) return _nodeEgdDefinition; // its fresh, no loaded settings
            // Reads the stored value and replaces the cached field.
            LoadNodeSettings();
            _nodeEgdDefinition = GetSetting(NodeSection.SECTION_NAME_STARTUP, "egd_definition", ref e);     // Set the property value
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            return _nodeEgdDefinition;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeEgdDefinition">The NodeSetting object with the new configuration settings</param>
        /// <remarks>This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.  No persistence to project or user config.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node.
        ///     1. Attributes that define the project file to load, i.e., NodeActionOut
        ///     2. Actual settings that define the overall behavior of the node, i.e., NodeID.
        /// 
        /// Any properties that need to be saved to the node settings must
        /// be of type NodeSetting.
        /// </remarks>
        public override void SetNodeEgdDefinition(string nodeEgdDefinition)
        {
            if (_nodeEgdDefinition == nodeEgdDefinition) return;
            _nodeEgdDefinition = nodeEgdDefinition;
            // Equal values are skipped, so the settings are written only when the value changes.
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "egd_definition", _nodeEgdDefinition);
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override string GetNodeIP()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            // A node with no sections returns the value kept in the field.
            if (Sections.Count == 0) return _nodeIP; // its fresh, no loaded settings
            LoadNodeSettings();
            _nodeIP = GetSetting(NodeSection.SECTION_NAME_STARTUP, "node_ip", ref e);     // Set the property value
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            return _nodeIP;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeIP">The NodeSetting object with the new configuration settings</param>
        /// <remarks>This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.  No persistence to project or user config.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node.
        ///     1. Attributes that define the project file to load, i.e., NodeActionOut
        ///     2. Actual settings that define the overall behavior of the node, i.e., NodeID.
        /// 
        /// Any properties that need to be saved to the node settings must
        /// be of type NodeSetting.
        /// </remarks>
        public override void SetNodeIP(string nodeIP)
        {
            if (_nodeIP == nodeIP) return;
            _nodeIP = nodeIP;
            // Stored under "node_ip" in the startup section.
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "node_ip", _nodeIP);
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override string GetNodeProdID()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            if (Sections.Count == 0) return _nodeProdID; // its fresh, no loaded settings
            LoadNodeSettings();
            // On a read error the handler reports it and the value from GetSetting is still
            // returned.
            _nodeProdID = GetSetting(NodeSection.SECTION_NAME_STARTUP, "producer_id", ref e);     // Set the property value
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            return _nodeProdID;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeProdID">The NodeSetting object with the new configuration settings</param>
        /// <remarks>This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.  No persistence to project or user config.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node.
        ///     1. Attributes that define the project file to load, i.e., NodeActionOut
        ///     2. Actual settings that define the overall behavior of the node, i.e., NodeID.
        /// 
        /// Any properties that need to be saved to the node settings must
        /// be of type NodeSetting.
        /// </remarks>
        public override void SetNodeProdID(string nodeProdID)
        {
            if (_nodeProdID == nodeProdID) return;
            _nodeProdID = nodeProdID;
            // Stored under "producer_id".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "producer_id", _nodeProdID);
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override string GetNodeConsID()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            if (Sections.Count == 0) return _nodeConsID; // its fresh, no loaded settings
            LoadNodeSettings();
            // Read from "consumer_id".
            _nodeConsID = GetSetting(NodeSection.SECTION_NAME_STARTUP, "consumer_id", ref e);     // Set the property value
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            return _nodeConsID;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeConsID">The NodeSetting object with the new configuration settings</param>
        /// <remarks>This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.  No persistence to project or user config.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node.
        ///     1. Attributes that define the project file to load, i.e., NodeActionOut
        ///     2. Actual settings that define the overall behavior of the node, i.e., NodeID.
        /// 
        /// Any properties that need to be saved to the node settings must
        /// be of type NodeSetting.
        /// </remarks>
        public override void SetNodeConsID(string nodeConsID)
        {
            if (_nodeConsID == nodeConsID) return;
            _nodeConsID = nodeConsID;
            // Stored under "consumer_id".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "consumer_id", _nodeConsID);
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override string GetNodeModelIP()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            if (Sections.Count == 0) return _nodeModelIP; // its fresh, no loaded settings
            LoadNodeSettings();
            // Read from "model_ip"; the control node uses "control_ip" for the matching address.
            _nodeModelIP = GetSetting(NodeSection.SECTION_NAME_STARTUP, "model_ip", ref e);     // Set the property value
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            return _nodeModelIP;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeModelIP">The NodeSetting object with the new configuration settings</param>
        /// <remarks>This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.  No persistence to project or user config.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node.
        ///     1. Attributes that define the project file to load, i.e., NodeActionOut
        ///     2. Actual settings that define the overall behavior of the node, i.e., NodeID.
        /// 
        /// Any properties that need to be saved to the node settings must
        /// be of type NodeSetting.
        /// </remarks>
        public override void SetNodeModelIP(string nodeModelIP)
        {
            if (_nodeModelIP == nodeModelIP) return;
            _nodeModelIP = nodeModelIP;
            // Stored under "model_ip".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "model_ip", _nodeModelIP);
        }
        #endregion

        #region Poperty Overrides

        // EGD begins here
        public override bool GetNodeTimeSync()      // No TimeSync Settings in the startup
        {
            // The getter always returns false and overwrites the field, so a stored time sync
            // value is never read back.
            _nodeTimeSync = false;                  // No TimeSync Supported
            return _nodeTimeSync;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeTimeSync">The new time sync setting.</param>
        /// <remarks>This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node.
        /// </remarks>
        public override void SetNodeTimeSync(bool nodeTimeSync)
        {
            if (_nodeTimeSync == nodeTimeSync) return;
            _nodeTimeSync = nodeTimeSync;
            // This still writes "time_sync", even though the getter ignores it.
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "time_sync", _nodeTimeSync);
        }

        public override bool GetNodeStartComs()
        {
            // This getter always returns true.
            _nodeStartComs = true;          // Always set this to true
            return _nodeStartComs;
        }
        /// <summary>
        /// Left empty on purpose: the node always starts its communication, so nothing is stored.
        /// </summary>
        public override void SetNodeStartComs(bool nodeStartComs)
        {       // Always autostart the operation of this node
        }


        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override int GetNodeRate()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            // Before any sections exist, the field value is returned, with 0 as the default.
            if (Sections.Count == 0) return _nodeRate; // its fresh, no loaded settings
            LoadNodeSettings();
            string tmp = GetSetting(NodeSection.SECTION_NAME_STARTUP, "node_rate", ref e);     // Set the property values
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            // Parsed with the invariant culture: null gives 0, and text that is not a number
            // throws FormatException.
            _nodeRate = Convert.ToInt32(tmp, CultureInfo.InvariantCulture);
            return _nodeRate;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeRate">The NodeSetting object with the new configuration settings</param>
        /// <remarks>This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.  No persistence to project or user config.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node.
        /// 
        /// Any properties that need to be saved to the node settings must
        /// be of type NodeSetting.
        /// </remarks>
        public override void SetNodeRate(int nodeRate)
        {
            if (_nodeRate == nodeRate) return;
            _nodeRate = nodeRate;
            // Stored as text; for example a rate of 100 is written as "100".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "node_rate", String.Format("{0}", _nodeRate));
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override int GetNodeModelNumber()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            // Before any sections exist, the field value is returned, with 0 as the default.
            if (Sections.Count == 0) return _nodeModelNumber; // its fresh, no loaded settings
            LoadNodeSettings();
            string tmp = GetSetting(NodeSection.SECTION_NAME_STARTUP, "node_model_number", ref e);     // Set the property values
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            // The same parse rules apply: null gives 0, and text that is not a number throws.
            _nodeModelNumber = Convert.ToInt32(tmp, CultureInfo.InvariantCulture);
            return _nodeModelNumber;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeModelNumber">The NodeSetting object with the new configuration settings</param>
        /// <remarks>This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.  No persistence to project or user config.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node.
        /// 
        /// Any properties that need to be saved to the node settings must
        /// be of type NodeSetting.
        /// </remarks>
        public override void SetNodeModelNumber(int nodeModelNumber)
        {
            if (_nodeModelNumber == nodeModelNumber) return;
            _nodeModelNumber = nodeModelNumber;
            // Stored as text under "node_model_number".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "node_model_number", String.Format("{0}", _nodeModelNumber));
        }
        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override int GetNodeConsTimeout()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            // Before any sections exist, the field value is returned, with 0 as the default.
            if (Sections.Count == 0) return _nodeConsTimeout; // its fresh, no loaded settings
            LoadNodeSettings();
            string tmp = GetSetting(NodeSection.SECTION_NAME_STARTUP, "cons_timeout", ref e);     // Set the property values
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            // Null gives 0, and text that is not a number throws FormatException.
            _nodeConsTimeout = Convert.ToInt32(tmp, CultureInfo.InvariantCulture);
            return _nodeConsTimeout;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeConsTimeout">The NodeSetting object with the new configuration settings</param>
        /// <remarks>This methods only sets and saves the nodes settings for the
        /// active node using the XCF cache.  No persistence to project or user config.
        /// This method should only be called by the child classes that need
        /// to set and save the settings for the node.
        /// 
        /// Any properties that need to be saved to the node settings must
        /// be of type NodeSetting.
        /// </remarks>
        public override void SetNodeConsTimeout(int nodeConsTimeout)
        {
            if (_nodeConsTimeout == nodeConsTimeout) return;
            _nodeConsTimeout = nodeConsTimeout;
            // Stored as text under "cons_timeout".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "cons_timeout", String.Format("{0}", _nodeConsTimeout));
        }
        #endregion
        #region DDX Methods

        /// <summary>
        /// Used for DDX Updates for IOVarsCfgFile property
        /// </summary>
        public override string GetConfigPath()
        {
            // Loads the startup settings first so that XCfg can be taken from them.
            LoadStartupSettingsFromXcf();

            // If startup defines an XCF file, use that path
            string pp = NveAppAttributes.ProjectPath;
            // When XCfg is set, the folder holding that file replaces the project path.
            if (XCfg.Length > 0)
                pp = new System.IO.FileInfo(XCfg).DirectoryName;
            return pp;
        }
        #endregion
    }
}
