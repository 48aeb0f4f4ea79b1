using System;
using System.Collections.ObjectModel;
using System.Globalization;
using nVe.Utils;
using VWF;
using VWF_Common = VWF.VWF_Common;

namespace nVe.DataServices
{
    /// <summary>
    /// 
    /// EgdControlNode Class
    /// 
    ///	Used to manage the settings and attributes for EgdControl nodes
    /// 
    /// </summary>
    public class EgdControlNode : NodeItem
    {
        #region Private Fields
        // Private variables
        private bool  _nodeTimeSync;
        private bool  _nodeStartComs;
        private int	  _nodeRate;
        private int   _nodeConsTimeout;
        private string _nodeEgdDefinition = "";
        private string _nodeIOXls = "";
        private string _nodeIP = "";
        private string _nodeProdID = "";
        private string _nodeConsID = "";
        private string _nodeControlIP = "";
        #endregion

        #region Constructor

        /// <summary>
        /// Class constructor:  Pass only the configuration data service
        /// </summary>
        public EgdControlNode(IConfigDataService cfgData) : base(cfgData)
        {
            NodeType = VWF_Common.EvwNodeType.eEGDCONTROL;
        }

        /// <summary>
        /// Class constructor that sets more initial values
        /// </summary>
        public EgdControlNode(IConfigDataService cfgData, string name, string description)
            : base(cfgData, name, VWF_Common.EvwNodeType.eEGDCONTROL, description)
        {
        }

        /// <summary>
        /// Copy constructor: the base copies the common state, then the EGD file and address
        /// settings are copied through the setters so that each one lands in the startup section.
        /// </summary>
        public EgdControlNode(NodeItem ni) : base(ni)
        {
            // This check runs only after the base constructor has already received the same
            // argument.
            if (ni == null)
                throw new ArgumentNullException("ni");

            // Each value is read through the source node's getters, so a source with loaded
            // sections is read from its settings rather than from its cached fields.
            SetNodeEgdDefinition(ni.GetNodeEgdDefinition());
            SetNodeIOXls(ni.GetNodeIOXls());
            SetNodeIPs(ni.GetNodeIPs());
            SetNodeControlInstance(ni.GetNodeControlInstance());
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
                // A section already marked as loaded is skipped, so repeated calls never reload it
                // or overwrite edits made since.
                if (ss.SectionSettingsLoaded) continue;

                // The section is marked before the load so that a failing load is not retried on
                // every call.
                ss.SectionSettingsLoaded = true;

                NveException cfgEx = ConfigDataService.GetNodeSettings(ref ss);
                // Only the first startup section that still needs loading is handled; after a good
                // load the loop stops.
                if (cfgEx == null) break;

                // On an execption, just bail out
                NveException.HandleCfgDataException(cfgEx);
                // On a failed load the error is reported and the method ends; the section stays
                // marked as loaded.
                return;
            }
        }

        /// <summary>
        /// Override arguments come from the project file, not from the node configuration file, and
        /// are kept in StartupArgs until a caller asks for them.
        /// </summary>
        public override void LoadStartupOvrSettings()
        {
            // Load previous saved startup args from project file
            // Save to this node instance, clients must request the settings via GetStartupSetting
            StartupArgs = ConfigDataService.GetProjectNodeSetting(NodeID, "nve_startup_arguments", "");
        }

        /// <summary>
        /// Get the ObservableCollection that contains the node startup settings.
        /// <returns>The <value>NodeSettingsCollection</value> the node is serialized on the main form.</returns>
        /// </summary>
        public override Collection<NodeSetting> GetStartupSettings()
        {
            // A startup section that is not yet loaded is loaded here; sections already loaded
            // are left as they are.
            if (Sections.Count > 0)
            {
                // Load if a default wasn't specified in the project
                LoadStartupSettingsFromXcf();
            }

            // Null is returned when no startup section exists or none has been marked as loaded.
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
            // Both callbacks below can clear this flag, so a failure in either step makes the
            // result false.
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

            // The result depends on the callbacks having run before this point.
            return bSuccess;
        }

        public override bool UpdateNodeStartupSettings()
        {
            // This is cleared by a failed setting write or a failed project node save.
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
                            // A failed write ends only the inner loop; the remaining settings of
                            // this section are skipped, and the next section is still written.
                            if (!VWF.NativeMethodAccessors.ChangeNodeCfgSetting(NodeID, setting_section, setting_name, setting_value))
                            {
                                nOK = 0;
                                break;
                            }
                        }
                    }
                }
            }

            // The node is saved even when some setting writes above failed.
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
            // Reads the stored value and replaces the cached field; a setter call made before any
            // sections exist stays only in the field.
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
            // The setter skips equal values, so writing the same definition twice touches the
            // settings only once.
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "egd_definition", _nodeEgdDefinition);
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override string GetNodeIOXls()
        {
            // Load previous saved startup args from calling application
            LoadStartupSettingsFromXcf();

            // Load the Node settings if not already loaded from call to
            // LoadNodeSettings from load/startup
            NveException e = null;
            // Unlike the other getters this one first runs LoadStartupSettingsFromXcf, and it does
            // not call LoadNodeSettings.
            if (Sections.Count == 0) return _nodeIOXls; // its fresh, no loaded settings
            _nodeIOXls = GetSetting(NodeSection.SECTION_NAME_STARTUP, "dynamic_io_file", ref e);     // Set the property value
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }

            return _nodeIOXls;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeIOXls">The NodeSetting object with the new configuration settings</param>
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
        public override void SetNodeIOXls(string nodeIOXls)
        {
            if (_nodeIOXls == nodeIOXls) return;
            _nodeIOXls = nodeIOXls;

            // Stored under "dynamic_io_file", not under a name taken from the property.
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "dynamic_io_file", _nodeIOXls);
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
            // A node with no sections returns the value kept in the field, which is what the
            // setters wrote.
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
            // Stored under "node_ip"; GetNodeIP reads back the same name.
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
            // On a read error the handler reports it and the returned value is whatever GetSetting
            // gave back.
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
            // Written to the startup section under "producer_id".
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
            // Read from the startup section under "consumer_id".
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
            // Written to the startup section under "consumer_id".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "consumer_id", _nodeConsID);
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override string GetNodeControlIP()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            if (Sections.Count == 0) return _nodeControlIP; // its fresh, no loaded settings
            LoadNodeSettings();
            // Read from the startup section under "control_ip".
            _nodeControlIP = GetSetting(NodeSection.SECTION_NAME_STARTUP, "control_ip", ref e);     // Set the property value
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            return _nodeControlIP;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeControlIP">The NodeSetting object with the new configuration settings</param>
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
        public override void SetNodeControlIP(string nodeControlIP)
        {
            if (_nodeControlIP == nodeControlIP) return;
            _nodeControlIP = nodeControlIP;
            // Written to the startup section under "control_ip".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "control_ip", _nodeControlIP);
        }
        #endregion

        #region Poperty Overrides

        // EGD begins here
        public override bool GetNodeTimeSync()      // No TimeSync Settings in the startup
        {
            // The getter always returns false and overwrites the field, so a value written by
            // SetNodeTimeSync is never read back here.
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
            // This still writes "time_sync" to the startup section, even though the getter ignores
            // it.
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "time_sync", _nodeTimeSync);
        }

        public override bool GetNodeStartComs()
        {
            // This getter always returns true, whatever the stored settings hold.
            _nodeStartComs = true;          // Always set this to true
            return _nodeStartComs;
        }
        /// <summary>
        /// Left empty on purpose: the node always starts its communication, so the setting is never
        /// stored.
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
            // Before any sections exist, the rate kept in the field is returned, with 0 as the
            // default.
            if (Sections.Count == 0) return _nodeRate; // its fresh, no loaded settings
            LoadNodeSettings();
            string tmp = GetSetting(NodeSection.SECTION_NAME_STARTUP, "node_rate", ref e);     // Set the property values
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            // Parsed with the invariant culture, so "250" gives 250 on any machine; a null value
            // gives 0, and text that is not a number throws FormatException.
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
            // The integer is stored as text; for example a rate of 250 is written as "250".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "node_rate", String.Format("{0}", _nodeRate));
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
            // Before any sections exist, the timeout kept in the field is returned, with 0 as the
            // default.
            if (Sections.Count == 0) return _nodeConsTimeout; // its fresh, no loaded settings
            LoadNodeSettings();
            string tmp = GetSetting(NodeSection.SECTION_NAME_STARTUP, "cons_timeout", ref e);     // Set the property values
            if (e != null)
            {
                // We don't expect this to happen since it is tested elsewhere, handle it like we
                // were expecting it and move on
                NveException.HandleCfgDataException(e);
            }
            // Same parse rules as the rate: null gives 0, and text that is not a number throws.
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
            // Stored as text under "cons_timeout", so GetNodeConsTimeout can parse it back.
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
            // When XCfg is set, the folder holding that file replaces the project path; for
            // example "C:\\cfg\\a.xcf" gives "C:\\cfg".
            if (XCfg.Length > 0)
                pp = new System.IO.FileInfo(XCfg).DirectoryName;
            return pp;
        }

        /// <summary>
        /// Builds the IO variable file base name; a null or blank name falls back to the default
        /// for the node's action.
        /// </summary>
        public override void SetViewIOConfigFileName(string strBaseName)
        {
            string basename = strBaseName?.Trim();
            if (string.IsNullOrEmpty(basename))
            {
                switch (NodeAction)
                {
                    case DataServices.NodeAction.InSw:
                        basename = NveAppAttributes.ConfigFileInSwBaseName;
                        break;
                    case DataServices.NodeAction.OutSw:
                        basename = NveAppAttributes.ConfigFileOutSwBaseName;
                        break;
                    case DataServices.NodeAction.XrefIn:
                        basename = NveAppAttributes.ConfigFileXrefinBaseName;
                        break;
                    case DataServices.NodeAction.XrefOut:
                        basename = NveAppAttributes.ConfigFileXrefoutBaseName;
                        break;
                    // Any other action uses the input name, the same as InSw.
                    default:    // Assume the in
                        basename = NveAppAttributes.ConfigFileInSwBaseName;
                        break;
                }
            }

            // The node name is put in front only when the name does not already start with it,
            // ignoring case, so a second call never adds it twice.
            if (NodeName.Length > 0 &&
                !basename.StartsWith(NodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                // For example node "N1" with base "io" gives "N1 io".
                basename = NodeName + " " + basename;
            }
            IOVarsCfgFile = basename;
        }
        #endregion
    }
}
