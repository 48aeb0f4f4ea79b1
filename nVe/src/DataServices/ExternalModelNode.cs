namespace nVe.DataServices
{
    /// <summary>
    /// Node for an external model
    /// </summary>
    public class ExternalModelNode : NodeItem
    {
        /// <summary>
        /// This constructor sets EXCUSTOM itself. The named constructor below passes EXCUSTOM to
        /// the base instead.
        /// </summary>
        public ExternalModelNode(IConfigDataService cfgData)
            : base(cfgData)
        {
            this.NodeType = VWF.VWF_Common.EvwNodeType.EXCUSTOM;
        }

        public ExternalModelNode(IConfigDataService cfgData, string name, string description)
            : base(cfgData, name, VWF.VWF_Common.EvwNodeType.EXCUSTOM, description)
        {
        }

        /// <summary>
        /// Constructor used primarily for cloning
        /// </summary>
        /// <param name="ni">NodeItem instance to clone</param>
        public ExternalModelNode(NodeItem ni) : base(ni)
        {
            // This check runs after base(ni). The copies below read ni through its virtual
            // getters.
            if (ni == null)
            {
                throw new System.ArgumentNullException(nameof(ni));
            }

            // Each setter compares against this node's new field. Only values that differ from the
            // defaults ("" and false) are written with UpdateSetting.
            this.SetNodeManualStart(ni.GetNodeManualStart());
            this.SetNodeModelExe(ni.GetNodeModelExe());
            this.SetNodeModelExeArguments(ni.GetNodeModelExeArguments());
        }

        private bool _nodeManualStart;

        /// <summary>
        /// ExternalModelNode always allows manual start, so overriding base to return true
        /// </summary>
        /// <returns>True</returns>
        public override bool GetNodeManualStart()
        {
            return true;
        }

        public override void SetNodeManualStart(bool bset)
        {
            // An unchanged value returns early, so the startup setting is not rewritten.
            if (this._nodeManualStart == bset)
            {
                return;
            }

            this._nodeManualStart = bset;
            this.UpdateSetting("startup", "nodemanualstart", this._nodeManualStart);
        }

        private string _nodeModelExe = "";

        /// <summary>
        /// Gets the node model executable string
        /// </summary>
        /// <returns>the executable string</returns>
        public override string GetNodeModelExe()
        {
            // With no sections the cached value is returned without reading the configuration.
            // Otherwise it is re-read on every call.
            if (this.Sections.Count == 0)
            {
                return this._nodeModelExe;
            }

            this.LoadNodeSettings();

            Utils.NveException cfgResult = null;
            this._nodeModelExe = this.GetSetting("startup", "model", ref cfgResult);
            // A failed read returns an empty string rather than the cached value.
            if (cfgResult != null)
            {
                return string.Empty;
            }

            return this._nodeModelExe;
        }

        /// <summary>
        /// Sets the NodeModelExe attribute
        /// </summary>
        /// <param name="nodeModelExe">The value to set</param>
        public override void SetNodeModelExe(string nodeModelExe)
        {
            if (this._nodeModelExe == nodeModelExe)
            {
                return;
            }

            this._nodeModelExe = nodeModelExe;
            this.UpdateSetting("startup", "model", this._nodeModelExe);
        }

        private string _nodeModelExeArguments = "";

        /// <summary>
        /// Get the command line arguments to use when starting the model executable
        /// </summary>
        /// <returns>The command line arguments</returns>
        public override string GetNodeModelExeArguments()
        {
            if (this.Sections.Count == 0)
            {
                return this._nodeModelExeArguments;
            }

            this.LoadNodeSettings();

            Utils.NveException cfgResult = null;
            this._nodeModelExeArguments = this.GetSetting("startup", "model_arguments", ref cfgResult);
            // A failed read returns an empty string, as for the model executable.
            if (cfgResult != null)
            {
                return string.Empty;
            }

            return this._nodeModelExeArguments;
        }

        /// <summary>
        /// Sets the NodeModelExeArguments attribute
        /// </summary>
        /// <param name="nodeModelExeArguments">The value to set</param>
        public override void SetNodeModelExeArguments(string nodeModelExeArguments)
        {
            if (this._nodeModelExeArguments == nodeModelExeArguments)
            {
                return;
            }

            this._nodeModelExeArguments = nodeModelExeArguments;
            this.UpdateSetting("startup", "model_arguments", this._nodeModelExeArguments);
        }

        /// <summary>
        /// Load the node's startup settings from the xcf file
        /// </summary>
        public override void LoadStartupSettingsFromXcf()
        {
            // Only the first startup section not yet loaded is fetched. With no sections nothing
            // happens.
            int nSections = this.Sections.Count;

            if (nSections > 0)
            {
                for (int n = 0; n < nSections; n++)
                {
                    NodeSection section = this.Sections[n];
                    if (section.SectionName == "startup")
                    {
                        if (section.SectionSettingsLoaded)
                        {
                            // Settings for this section have already been loaded
                        }
                        else
                        {
                            // Settings for this section need to be loaded
                            // Indicate settings for this section have been loaded
                            section.SectionSettingsLoaded = true;
                            // The loaded flag is set before the fetch, so a section whose fetch
                            // reported an error is not fetched again.
                            Utils.NveException er = this.ConfigDataService.GetNodeSettings(ref section);
                            if (er != null)
                            {
                                Utils.NveException.HandleCfgDataException(er, true);
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Load the node's startup override (command line argument) settings from the project file
        /// </summary>
        public override void LoadStartupOvrSettings()
        {
            // A node with no stored arguments gets an empty string.
            this.StartupArgs = this.ConfigDataService.GetProjectNodeSetting(this.NodeID, "nve_startup_arguments", "");
        }

        /// <summary>
        /// Get the nodes startup settings
        /// </summary>
        /// <returns>The node's startup settings</returns>
        public override System.Collections.ObjectModel.Collection<NodeSetting> GetStartupSettings()
        {
            this.LoadStartupSettingsFromXcf();

            System.Collections.ObjectModel.Collection<NodeSetting> settings = null;

            int nSections = this.Sections.Count;
            if (nSections > 0)
            {
                for (int n = 0; n < nSections; n++)
                {
                    NodeSection section = this.Sections[n];
                    if (section.SectionName == "startup")
                    {
                        if (section.SectionSettingsLoaded)
                        {
                            settings = section.Settings;
                            break;
                        }
                    }
                }
            }

            // This is null when no loaded startup section exists.
            return settings;
        }

        /// <summary>
        /// Update the node's startup override settings then save the project file
        /// </summary>
        public override bool UpdateNodeOverrideSettings()
        {
            // The project is saved even when storing the arguments reported an error. An error
            // from either callback makes the result false.
            bool result = true;

            // Place in project
            this.ConfigDataService.UpdateProjectNodeSetting(this.NodeID, "nve_startup_arguments", this.StartupArgs,
                err =>
                {
                    if (err != null)
                    {
                        Utils.NveException.HandleCfgDataException(err, true);
                        result = false;
                    }
                });

            // Save project
            this.ConfigDataService.SaveProject(
                err =>
                {
                    if (err != null)
                    {
                        Utils.NveException.HandleCfgDataException(err, true);
                        result = false;
                    }
                });

            return result;
        }

        /// <summary>
        /// Sends the new startup settings for the node to the configdataservices api
        /// </summary>
        /// <returns>True if the operation was successful</returns>
        public override bool UpdateNodeStartupSettings()
        {
            int nOK = 1;
            string settingValue = string.Empty;
            string sectionName = string.Empty;
            string settingName = string.Empty;

            int nSections = this.Sections.Count;
            if (nSections > 0)
            {
                for (int n = 0; n < nSections; n++)
                {
                    sectionName = this.Sections[n].SectionName;
                    int nSettings = this.Sections[n].Settings.Count;
                    if (nSettings > 0)
                    {
                        for (int s = 0; s < nSettings; s++)
                        {
                            settingValue = this.Sections[n].Settings[s].Value;
                            settingName = this.Sections[n].Settings[s].SettingName;
                            // A false return stops sending the rest of this section's settings.
                            // Later sections are still sent.
                            if (!VWF.NativeMethodAccessors.ChangeNodeCfgSetting(
                                this.NodeID, sectionName, settingName, settingValue))
                            {
                                nOK = 0;
                                break;
                            }
                        }
                    }
                }
            }

            // nOK is also cleared by this save's error callback.
            this.ConfigDataService.SaveProjectNode(
                    this.NodeID,
                    err =>
                    {
                        if (err != null)
                        {
                            Utils.NveException.HandleCfgDataException(err, true);
                            nOK = 0;
                        }
                    });

            return nOK == 1;
        }

        /// <summary>
        /// Get the path to the node's configuration directory
        /// </summary>
        /// <returns>The path</returns>
        public override string GetConfigPath()
        {
            // Startup settings are loaded first. The directory of XCfg is used when it is set,
            // otherwise the project path. Example: XCfg C:\proj\n1\node.xcf gives C:\proj\n1.
            this.LoadStartupSettingsFromXcf();

            string szSettingPath = Utils.NveAppAttributes.ProjectPath;
            if (this.XCfg.Length > 0)
            {
                System.IO.FileInfo xCfgFI = new System.IO.FileInfo(this.XCfg);
                szSettingPath = xCfgFI.DirectoryName;
            }

            return szSettingPath;
        }

    }
}
