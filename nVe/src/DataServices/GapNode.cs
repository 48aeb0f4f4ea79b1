namespace nVe.DataServices
{
    /// <summary>
    /// Derived node item class for nodes connecting to GAP applications
    /// </summary>
    public class GapNode : NodeItem
    {
        /// <summary>
        /// This constructor sets GAPCUSTOM itself. The named constructor passes it to the base.
        /// </summary>
        public GapNode(IConfigDataService cfgData) : base(cfgData)
        {
            this.NodeType = VWF.VWF_Common.EvwNodeType.GAPCUSTOM;
        }

        public GapNode(IConfigDataService cfgData, string name, string description) : base(
            cfgData, name, VWF.VWF_Common.EvwNodeType.GAPCUSTOM, description)
        {
        }

        /// <summary>
        /// Constructor used primarily for cloning
        /// </summary>
        /// <param name="ni">NodeItem instance to clone</param>
        public GapNode (NodeItem ni) : base(ni)
        {
            if (ni == null)
            {
                throw new System.ArgumentNullException(nameof(ni));
            }

            // Values are copied through the setters. Fields start at their defaults, so only
            // values that differ from them are written to the startup section.
            this.SetNodeStartComs(ni.GetNodeStartComs());
            this.SetNodeDll(ni.GetNodeDll());
            this.SetNodeIOXls(ni.GetNodeIOXls());
            this.SetNodeIPs(ni.GetNodeIPs());
            this.SetNodeManualStart(ni.GetNodeManualStart());
            this.SetNodeModelExe(ni.GetNodeModelExe());
            this.SetNodeStartAT(ni.GetNodeStartAT());
            this.SetNodeControlInstance(ni.GetNodeControlInstance());
            this.SetNodeDisableGapVars(ni.GetNodeDisableGapVars());
        }

        private bool _nodeStartComs = false; // start_coms flag

        /// <summary>
        /// Gets the node's start_coms setting
        /// </summary>
        /// <returns>The start_coms setting</returns>
        public override bool GetNodeStartComs()
        {
            // Without sections the cached flag is returned. Otherwise the flag is re-read from the
            // startup section on each call.
            if (this.Sections.Count == 0)
            {
                return this._nodeStartComs;
            }

            Utils.NveException cfgResult = null;
            this._nodeStartComs = this.GetSettingBool("startup", "start_coms", ref cfgResult);
            if (cfgResult != null)
            {
                Utils.NveException.HandleCfgDataException(cfgResult, true);
            }

            return this._nodeStartComs;
        }

        /// <summary>
        /// Stores the NodeStartComs flag
        /// </summary>
        /// <param name="nodeStartComs"></param>
        public override void SetNodeStartComs(bool nodeStartComs)
        {
            // An unchanged flag returns early, so start_coms is not rewritten.
            if (this._nodeStartComs == nodeStartComs)
            {
                return;
            }

            this._nodeStartComs = nodeStartComs;
            this.UpdateSetting("startup", "start_coms", this._nodeStartComs);
        }
        private bool _nodeDisableGapVars = false; // disable_gap_vars flag

        /// <summary>
        /// Gets the node's disable_gap_vars setting
        /// </summary>
        /// <returns>The disable_gap_vars setting</returns>
        public override bool GetNodeDisableGapVars()
        {
            if (this.Sections.Count == 0)
            {
                return this._nodeDisableGapVars;
            }

            Utils.NveException cfgResult = null;
            this._nodeDisableGapVars = this.GetSettingBool("startup", "disable_gap_vars", ref cfgResult);
            // The error goes to HandleCfgDataException with false, and the flag falls back to
            // false. A node without disable_gap_vars therefore reads as not disabled.
            if (cfgResult != null)
            {
                Utils.NveException.HandleCfgDataException(cfgResult, false);
                this._nodeDisableGapVars = false;
            }

            return this._nodeDisableGapVars;
        }

        /// <summary>
        /// Stores the NodeDisableGapVars flag
        /// </summary>
        /// <param name="nodeDisabelGapVars"></param>
        public override void SetNodeDisableGapVars(bool nodeDisabelGapVars)
        {
            if (this._nodeDisableGapVars == nodeDisabelGapVars)
            {
                return;
            }

            this._nodeDisableGapVars = nodeDisabelGapVars;
            this.UpdateSetting("startup", "disable_gap_vars", this._nodeDisableGapVars);
        }

        private string _nodeDll = ""; // DLL controlling this node

        /// <summary>
        /// Gets the path to the DLL that controls this node
        /// </summary>
        /// <returns>The path of the node controller DLL</returns>
        public override string GetNodeDll()
        {
            // Need to ensure startup settings have been loaded before loading NodeDll
            this.LoadStartupSettingsFromXcf();

            // This check comes after the load, so a node with no sections still returns the cached
            // path.
            if (this.Sections.Count == 0)
            {
                return this._nodeDll;
            }

            Utils.NveException cfgResult = null;
            this._nodeDll = this.GetSetting("startup", "control_dll", ref cfgResult);
            if (cfgResult != null)
            {
                Utils.NveException.HandleCfgDataException(cfgResult, true);
            }

            return this._nodeDll;
        }

        /// <summary>
        /// Changes the DLL controlling this node
        /// </summary>
        /// <param name="nodeDll">The new node controller DLL</param>
        public override void SetNodeDll(string nodeDll)
        {
            // Setting the same path again skips UpdateSetting.
            if (this._nodeDll == nodeDll)
            {
                return;
            }

            // New DLL chosen for this node's control
            this._nodeDll = nodeDll;
            this.UpdateSetting("startup", "control_dll", this._nodeDll);
        }

        private string _nodeIOXls = ""; // spreadsheet that defines IO for this node

        /// <summary>
        /// Gets the IO spreadsheet
        /// </summary>
        /// <returns>The IO spreadsheet path</returns>
        public override string GetNodeIOXls()
        {
            // Need to ensure startup settings have been loaded before loading NodeIOXls
            this.LoadStartupSettingsFromXcf();

            if (this.Sections.Count == 0)
            {
                return this._nodeIOXls;
            }

            Utils.NveException cfgResult = null;
            this._nodeIOXls = this.GetSetting("startup", "dynamic_io_file", ref cfgResult);
            if (cfgResult != null)
            {
                Utils.NveException.HandleCfgDataException(cfgResult, true);
            }

            return this._nodeIOXls;
        }

        /// <summary>
        /// Sets the NodeIOXls path
        /// </summary>
        /// <param name="nodeIOXls">The path to be stored in the Xcf</param>
        public override void SetNodeIOXls(string nodeIOXls)
        {
            if (this._nodeIOXls == nodeIOXls)
            {
                return;
            }

            // New spreadhsheet chosen for this node's IO
            this._nodeIOXls = nodeIOXls;
            this.UpdateSetting("startup", "dynamic_io_file", this._nodeIOXls);
        }

        /// <summary>
        /// The rate is kept as text, exactly as stored in the startup section. The default is
        /// "250".
        /// </summary>
        private string _nodeVarUpdateRate = "250"; // how long gateway sleeps between var updates

        /// <summary>
        /// Gets the variable update rate for the node
        /// </summary>
        /// <returns>The variable update rate</returns>
        public override string GetNodeVarUpdateRate()
        {
            if (this.Sections.Count == 0)
            {
                return this._nodeVarUpdateRate;
            }

            Utils.NveException cfgResult = null;
            this._nodeVarUpdateRate = this.GetSetting("startup", "variable_update_rate", ref cfgResult);
            if (cfgResult != null)
            {
                Utils.NveException.HandleCfgDataException(cfgResult, true);
            }

            return this._nodeVarUpdateRate;
        }

        /// <summary>
        /// Sets the variable update rate for the node
        /// </summary>
        /// <param name="nodeVarUpdateRate">The variable update rate</param>
        public override void SetNodeVarUpdateRate(string nodeVarUpdateRate)
        {
            if (this._nodeVarUpdateRate == nodeVarUpdateRate)
            {
                return;
            }

            // The new rate is persisted first, then the service is told it changed. Errors from
            // that notice go to the handler.
            this._nodeVarUpdateRate = nodeVarUpdateRate;
            this.UpdateSetting("startup", "variable_update_rate", this._nodeVarUpdateRate);

            this.ConfigDataService.VarUpdateRateChanged(
                this.NodeID,
                error =>
                {
                    if (error != null)
                    {
                        Utils.NveException.HandleCfgDataException(error, true);
                    }
                });
        }

        private bool _startAT = false; // whether to start instance of Automation Tester

        /// <summary>
        /// Gets the NodeStartAT flag
        /// </summary>
        /// <returns>The NodeStartAT flag</returns>
        public override bool GetNodeStartAT()
        {
            // Need to ensure startup settings have been loaded before loading NodeStartAT
            this.LoadStartupSettingsFromXcf();

            // Without sections the cached flag is returned. Otherwise it is read from the startup
            // section.
            if (this.Sections.Count == 0)
            {
                return this._startAT;
            }

            Utils.NveException cfgResult = null;
            this._startAT = this.GetSettingBool("startup", "start_at", ref cfgResult);
            if (cfgResult != null)
            {
                Utils.NveException.HandleCfgDataException(cfgResult, true);
            }

            return this._startAT;
        }

        /// <summary>
        /// Stores the NodeStartAT flag
        /// </summary>
        /// <param name="startAT">The NodeStartAT flag for this node</param>
        public override void SetNodeStartAT(bool startAT)
        {
            if (this._startAT == startAT)
            {
                return;
            }

            this._startAT = startAT;
            this.UpdateSetting("startup", "start_at", this._startAT);
        }

        private string _nodeIPs = ""; // list of ip addresses of other nodes to attempt connections to

        /// <summary>
        /// Gets the NodeIPs for this node
        /// </summary>
        /// <returns>The NodeIPs for this node</returns>
        public override string GetNodeIPs()
        {
            if (this.Sections.Count == 0)
            {
                return this._nodeIPs;
            }

            Utils.NveException cfgResult = null;
            this._nodeIPs = this.GetSetting("startup", "ips", ref cfgResult);
            if (cfgResult != null)
            {
                // Do nothing. If the NodeIP settings don't exist then the node can exist without
                // specifying the ips setting.
            }

            // A missing ips setting is not reported, so a node can exist without it.
            return this._nodeIPs;
        }

        /// <summary>
        /// Stores the NodeIPs for this node
        /// </summary>
        /// <param name="nodeIPs">The IPs for this node</param>
        public override void SetNodeIPs(string nodeIPs)
        {
            if (this._nodeIPs == nodeIPs)
            {
                return;
            }

            this._nodeIPs = nodeIPs;
            this.UpdateSetting("startup", "ips", this._nodeIPs);
        }

        private int _nodeControlInstance = 0; // whether to multi-instance go externally

        /// <summary>
        /// Gets the NodeControlInstance flag
        /// </summary>
        /// <returns>The NodeControlInstance flag</returns>
        public override int GetNodeControlInstance()
        {
            if (this.Sections.Count == 0)
            {
                return this._nodeControlInstance;
            }

            // control_instance is stored as text. A read error keeps the previous value.
            Utils.NveException cfgResult = null;
            string strControlInstance = this.GetSetting("startup", "control_instance", ref cfgResult);
            if (cfgResult == null)
            {
                // The text is parsed with the invariant culture. Non-numeric text makes
                // Convert.ToInt32 throw FormatException.
                this._nodeControlInstance = System.Convert.ToInt32(
                    strControlInstance, System.Globalization.CultureInfo.InvariantCulture);
            }

            return this._nodeControlInstance;
        }

        /// <summary>
        /// Stores the NodeControlInstance flag
        /// </summary>
        /// <param name="controlInstance">The new NodeControlInstance value</param>
        public override void SetNodeControlInstance(int controlInstance)
        {
            // There is no equality check, so every call rewrites control_instance. Example: 2 is
            // stored as "2".
            this._nodeControlInstance = controlInstance;
            this.UpdateSetting("startup", "control_instance", $"{this._nodeControlInstance}");
        }

        /// <summary>
        /// Add internal mode (-i) identifier to this node's
        /// command line startup options
        /// </summary>
        public override void SetInternalMode()
        {
            // Examples: "" becomes "-i" and "-x 3" becomes "-i -x 3". A "-ni" flag is removed
            // first; a string then still containing "-i" is left unchanged.
            this.StartupArgs = RemoveStartupArg(this.StartupArgs, "-ni");
            if (this.StartupArgs.Length == 0)
            {
                this.StartupArgs = "-i";
            }
            else if (!this.StartupArgs.Contains("-i"))
            {
                this.StartupArgs = "-i " + this.StartupArgs;
            }
        }

        /// <summary>
        /// Add external mode (-ni) identifier to this node's
        /// command line startup options
        /// </summary>
        public override void SetExternalMode()
        {
            // Examples: "" becomes "-ni" and "-x 3" becomes "-ni -x 3". A "-i" flag is removed
            // first; the "-ni" flag is added in front only when it is absent.
            this.StartupArgs = RemoveStartupArg(this.StartupArgs, "-i");
            if (this.StartupArgs.Length == 0)
            {
                this.StartupArgs = "-ni";
            }
            else if (!this.StartupArgs.Contains("-ni"))
            {
                this.StartupArgs = "-ni " + this.StartupArgs;
            }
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
                            // The loaded flag is set before this fetch, so a section whose fetch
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
        /// Read the node's settings from XCF into memory
        /// </summary>
        public override void LoadPortSetSettingsFromXcf()
        {
            // The reload is done by node ID. Errors go to the handler.
            this.ConfigDataService.ReLoadCfgFile(this.NodeID, err =>
            {
                if (err != null)
                {
                    Utils.NveException.HandleCfgDataException(err, true);
                }
            });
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
                            // A false return stops the rest of this section's settings. Later
                            // sections are still sent.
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
            // otherwise the project path.
            this.LoadStartupSettingsFromXcf();

            string szSettingPath = Utils.NveAppAttributes.ProjectPath;
            if (this.XCfg.Length > 0)
            {
                System.IO.FileInfo xCfgFI = new System.IO.FileInfo(this.XCfg);
                szSettingPath = xCfgFI.DirectoryName;
            }

            return szSettingPath;
        }

        /// <summary>
        /// Store the view gap vars config file name
        /// </summary>
        /// <param name="strBaseName">Name base to apply</param>
        public override void SetViewGapConfigFileName(string strBaseName)
        {
            // A null, empty or blank base falls back to the default gap base name.
            string calcname = strBaseName?.Trim();

            if (string.IsNullOrEmpty(calcname))
            {
                // no name, so use the default
                calcname = Utils.NveAppAttributes.ConfigFileGapBaseName;
            }

            // Adjust name per node if needed
            if (this.NodeName.Length > 0 && (!calcname.StartsWith(
                this.NodeName, System.StringComparison.CurrentCultureIgnoreCase)))
            {
                // Example: node Pump1 with base "vars" gives "Pump1 vars". A base that already
                // starts with pump1, in any case, is kept, so repeated calls do not stack the
                // prefix.
                calcname = this.NodeName + " " + calcname;
            }

            // store it
            this.GapVarsCfgFile = calcname;
        }

        /// <summary>
        /// Store the view IO vars config file name
        /// </summary>
        /// <param name="strBaseName">Name base to apply</param>
        public override void SetViewIOConfigFileName(string strBaseName)
        {
            string calcname = strBaseName?.Trim();

            if (string.IsNullOrEmpty(calcname))
            {
                // no name, so use the default
                switch (this.NodeAction)
                {
                    // InSw, and any action not listed below, uses the InSw base name.
                    case NodeAction.InSw:
                    default:
                        calcname = Utils.NveAppAttributes.ConfigFileInSwBaseName;
                        break;

                    case NodeAction.OutSw:
                        calcname = Utils.NveAppAttributes.ConfigFileOutSwBaseName;
                        break;

                    case NodeAction.XrefIn:
                        calcname = Utils.NveAppAttributes.ConfigFileXrefinBaseName;
                        break;

                    case NodeAction.XrefOut:
                        calcname = Utils.NveAppAttributes.ConfigFileXrefoutBaseName;
                        break;
                }
            }

            // Adjust name for node if needed
            if (this.NodeName.Length > 0 && (!calcname.StartsWith(
                this.NodeName, System.StringComparison.CurrentCultureIgnoreCase)))
            {
                // This follows the same prefix rule as the gap file name. The prefix is added once
                // and skipped when the name already starts with NodeName.
                calcname = this.NodeName + " " + calcname;
            }

            // Store it
            this.IOVarsCfgFile = calcname;
        }
    }
}
