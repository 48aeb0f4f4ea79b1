using System;
using System.Collections.ObjectModel;
using nVe.Utils;
using VWF;

namespace nVe.DataServices
{
    /// <summary>
    /// 
    /// ExternalModelNode Class
    /// 
    ///	Used to manage the settings and attributes for Ext Model nodes
    /// 
    /// </summary>
    public class ExternalModelNode : NodeItem
    {
        #region Private Fields
        // Private variables
        private bool _nodeManualStart;
        private string _nodeModelExe = "";
        private string _nodeModelExeArguments = "";
        #endregion

        #region Constructor
        /// <summary>
        /// Class constructor:  Pass only the configuration data service
        /// </summary>
        public ExternalModelNode(IConfigDataService cfgData) : base(cfgData)
        {
            // Only this constructor sets the node type here; the other passes it to the base
            // constructor instead.
            NodeType = VWF_Common.EvwNodeType.eEXT_MODEL;
        }

        /// <summary>
        /// Class constructor that sets more initial values
        /// </summary>
        public ExternalModelNode(IConfigDataService cfgData, string name, string description)
            : base(cfgData, name, VWF_Common.EvwNodeType.eEXT_MODEL, description)
        {
        }

        /// <summary>
        /// Copy constructor: copies the manual start flag, the model program and its arguments
        /// through the setters.
        /// </summary>
        public ExternalModelNode(NodeItem ni) : base(ni)
        {
            // This check runs only after the base constructor has already received the same
            // argument.
            if (ni == null)
                throw new ArgumentNullException("ni");

            // The source getter may always return true, so the copy can end up with manual start
            // set even when the source stored false.
            SetNodeManualStart(ni.GetNodeManualStart());
            SetNodeModelExe(ni.GetNodeModelExe());
            SetNodeModelExeArguments(ni.GetNodeModelExeArguments());
        }
        #endregion

        #region Poperty Overrides

        public override bool GetNodeManualStart()
        {
            // This getter always returns true, whatever the setter stored.
            return true;
        }
        public override void SetNodeManualStart(bool bset)
        {
            if (_nodeManualStart == bset) return;
            _nodeManualStart = bset;
            // Stored under "nodemanualstart", even though the getter above never reads it.
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "nodemanualstart", _nodeManualStart);
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override string GetNodeModelExe()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            // A node with no sections returns the value kept in the field.
            if (Sections.Count == 0) return _nodeModelExe; // its fresh, no loaded settings
            LoadNodeSettings();
            _nodeModelExe = GetSetting(NodeSection.SECTION_NAME_STARTUP, "model", ref e);     // Set the property value
            if (e != null)
            {
                // Unlike the EGD getters, a read error is not reported here and gives an empty
                // string, while the field still holds what GetSetting returned.
                return string.Empty;
            }
            return _nodeModelExe;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeModelExe">The NodeSetting object with the new configuration settings</param>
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
        public override void SetNodeModelExe(string nodeModelExe)
        {
            if (_nodeModelExe == nodeModelExe) return;
            _nodeModelExe = nodeModelExe;
            // Stored under "model" in the startup section.
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "model", _nodeModelExe);
        }

        /// <summary>Retrieve the configuration settings for the node.</summary>
        /// <returns><value>NodeSetting</value> Object with settings.</returns>
        /// <remarks>This methods only retrieves the nodes settings for the
        /// active node using the XCF cache.
        /// </remarks>
        public override string GetNodeModelExeArguments()
        {
            // Load the Node settings only if not already loaded from startup
            NveException e = null;
            // A node with no sections returns the value kept in the field.
            if (Sections.Count == 0) return _nodeModelExeArguments; // its fresh, no loaded settings
            LoadNodeSettings();
            _nodeModelExeArguments = GetSetting(NodeSection.SECTION_NAME_STARTUP, "model_arguments", ref e);     // Set the property value
            if (e != null)
            {
                // A read error gives an empty string and is not reported.
                return string.Empty;
            }
            return _nodeModelExeArguments;
        }

        /// <summary>Set the configuration settings for the node.</summary>
        /// <param name="nodeModelExeArguments">The NodeSetting object with the new configuration settings</param>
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
        public override void SetNodeModelExeArguments(string nodeModelExeArguments)
        {
            if (_nodeModelExeArguments == nodeModelExeArguments) return;
            _nodeModelExeArguments = nodeModelExeArguments;
            // Stored under "model_arguments".
            UpdateSetting(NodeSection.SECTION_NAME_STARTUP, "model_arguments", _nodeModelExeArguments);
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
            // With no sections at all there is nothing to mark or load.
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
                // After one good load the loop stops.
                if (cfgEx == null) break;

                // On an execption, just bail out
                NveException.HandleCfgDataException(cfgEx);
                // On a failed load the error is reported and the section stays marked as loaded.
                return;
            }
        }

        /// <summary>
        /// Override arguments are read from the project file into StartupArgs.
        /// </summary>
        public override void LoadStartupOvrSettings()
        {
            // Load previous saved startup args from project file
            // Save to this node instance, clients must request the settings via GetStartupSetting
            StartupArgs = ConfigDataService.GetProjectNodeSetting(NodeID, "nve_startup_arguments");
        }

        /// <summary>
        /// Get the ObservableCollection that contains the node startup settings.
        /// </summary>
        /// <returns>The <value>NodeSettingsCollection</value> the node is serialized on the main form.</returns>
        public override Collection<NodeSetting> GetStartupSettings()
        {
            // A startup section that is not yet loaded is loaded here; a node with no sections
            // gets null.
            LoadStartupSettingsFromXcf();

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
                            // A failed write skips only the rest of this section.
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
