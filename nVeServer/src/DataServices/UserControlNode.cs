/*
 * Represents a user-control node whose startup configuration is held in a "startup" section. That
 * configuration covers the control DLL, a dynamic IO file, the variable update rate, IP addresses
 * and a control instance number. Getters lazily load that section, cache what they read and fall
 * back to the cached field when the node has no sections. Setters store the new value and write it
 * through UpdateSetting. Startup arguments are kept apart as a project node setting and are
 * switched between internal ("-i") and external ("-ni") modes. The class also derives default
 * names for the GAP and IO variable configuration files from the node name and action.
 */
using nVe.DataServices;
using nVe.Utils;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

namespace nVe.DataServices
{
    public class UserControlNode : NodeItem
    {
        /// <summary>
        /// Cached control DLL path; it stays empty until it is set or read from a loaded "startup"
        /// section.
        /// </summary>
        private String _nodeDll = "";
        public UserControlNode(IConfigDataService cfgData): base(cfgData)
        {
            NodeType = VWF.VWF_Common.EvwNodeType.evwUserControlNode;
        }

        public UserControlNode(IConfigDataService cfgData, string name, string description) :
            base(cfgData, name, VWF.VWF_Common.EvwNodeType.evwUserControlNode, description)
        {
        }
        /// <summary>
        /// Copies every user-control option from the source node through the setters, so changed
        /// values are also written into this node's "startup" section; the comms and GAP-disable
        /// setters do nothing here.
        /// </summary>
        public UserControlNode(NodeItem ni) : base(ni)
        {
            if (ni == null)
                throw new ArgumentNullException("ni");

            SetNodeDll(ni.GetNodeDll());
            SetNodeIOXls(ni.GetNodeIOXls());
            SetNodeIPs(ni.GetNodeIPs());
            SetNodeManualStart(ni.GetNodeManualStart());
            SetNodeModelExe(ni.GetNodeModelExe());
            SetNodeManualStart(ni.GetNodeManualStart());
            SetNodeControlInstance(ni.GetNodeControlInstance());
            SetNodeDisableGapVars(ni.GetNodeDisableGapVars());
        }

        private Boolean _nodeStartComs = false;
        public override Boolean GetNodeStartComs()
        {
            // Always reports true regardless of configuration, and SetNodeStartComs ignores its
            // argument, so this value cannot be turned off.
            _nodeStartComs = true;  //using IPC
            return _nodeStartComs;
        }
        public override void SetNodeStartComs(Boolean nodeStartComs)
        {
            return;
        }
        private Boolean _nodeDisableGapVars = false;        
        public override Boolean GetNodeDisableGapVars()
        {
            // GAP variables always read as enabled; the matching setter discards what it is given.
            _nodeDisableGapVars = false;
            return _nodeDisableGapVars;
        }
        public override void SetNodeDisableGapVars(Boolean nodeDisabelGapVars)
        {
            return;
        }

        public override string GetNodeDll()
        {
            // Unlike the update-rate and IPs getters, this getter loads the startup section before
            // the Sections check.
            LoadStartupSettingsFromXcf();
            NveException perr = null;
            if( Sections.Count == 0 ) return _nodeDll;

            _nodeDll = GetSetting("startup", "control_dll", ref perr);
            if (perr != null) NveException.HandleCfgDataException(perr, true);
            return _nodeDll;
        }
        public override void SetNodeDll(String nodeDll)
        {
            if (_nodeDll == nodeDll) return;
            _nodeDll = nodeDll;
            UpdateSetting("startup", "control_dll", _nodeDll);
        }

        private String _nodeIOXls = "";
        public override string GetNodeIOXls()
        {
            LoadStartupSettingsFromXcf();
            NveException perr = null;
            if (Sections.Count == 0) return _nodeIOXls; 

            _nodeIOXls = GetSetting("startup", "dynamic_io_file", ref perr);
            if (perr != null) NveException.HandleCfgDataException(perr, true);
            return _nodeIOXls;
        }
        public override void SetNodeIOXls(string nodeIOXls)
        {
            if (_nodeIOXls == nodeIOXls) return;
            _nodeIOXls = nodeIOXls;
            UpdateSetting("startup", "dynamic_io_file", _nodeIOXls);

        }

        /// <summary>
        /// "250" is returned as the rate whenever the node has no sections to read from.
        /// </summary>
        private String _nodeVarUpdateRate = "250";
        public override String GetNodeVarUpdateRate()
        {
            
            NveException perr = null;
            if (Sections.Count == 0) return _nodeVarUpdateRate;

            _nodeVarUpdateRate = GetSetting("startup", "variable_update_rate", ref perr);
            if (perr != null) NveException.HandleCfgDataException(perr, true);
            return _nodeVarUpdateRate;
        }
        public override void SetNodeVarUpdateRate(String nodeVarUpdateRate)
        {
            if( _nodeVarUpdateRate == nodeVarUpdateRate ) return;
            _nodeVarUpdateRate = nodeVarUpdateRate;
            UpdateSetting("startup", "variable_update_rate", _nodeVarUpdateRate);

            // After the setting is stored, the service is told the rate changed for this NodeID,
            // and any reported error goes to the common handler.
            ConfigDataService.VarUpdateRateChanged(NodeID, error =>
            {
                if (error is not null)
                {
                    NveException.HandleCfgDataException(error,true);
                }
            });
        }

        private String _nodeIPs = "";
        public override string GetNodeIPs()
        {
            NveException perr = null;
            if (Sections.Count == 0) return _nodeIPs; 

            // Read errors here are not passed to HandleCfgDataException; the value returned by
            // GetSetting is cached regardless.
            _nodeIPs = GetSetting("startup", "ips", ref perr);
            return _nodeIPs;
        }
        public override void SetNodeIPs(string nodeIPs)
        {
            if (_nodeIPs == nodeIPs) return;
            _nodeIPs = nodeIPs;
            UpdateSetting("startup", "ips", _nodeIPs);
        }

        private int _nodeControlInstance;
        public override int GetNodeControlInstance()
        {
            NveException perr = null;
            if (Sections.Count == 0) return _nodeControlInstance; //can't get it

            string setting =  GetSetting("startup", "control_instance", ref perr);
            // On a read error the previously cached number is kept instead of the new text being
            // converted.
            if (perr == null)
            {
                //convert to int
                _nodeControlInstance = Convert.ToInt32(setting, CultureInfo.InvariantCulture);
            }
            return _nodeControlInstance; 
        }

        public override void SetNodeControlInstance(int controlInstance)
        {
            // There is no equality check here, so every call writes the setting, stored as the
            // decimal text of the number.
            _nodeControlInstance = controlInstance;
            UpdateSetting("startup", "control_instance", $"{_nodeControlInstance}");
        }

 
        public override void SetInternalMode()
        {
            // The "-ni" flag is stripped first; an empty remainder becomes exactly "-i", while a
            // remainder such as "-x" becomes "-i -x".
            this.StartupArgs = RemoveStartupArg(this.StartupArgs, "-ni");
            if (this.StartupArgs.Length == 0)
            {
                this.StartupArgs = "-i";
            }
            else if( !this.StartupArgs.Contains("-i")) this.StartupArgs = "-i " + this.StartupArgs;
        }

        /// <summary>
        /// Same pattern with "-ni"; a "-i" flag is removed first, so the two flags never stand
        /// together.
        /// </summary>
        public override void SetExternalMode()
        {
            this.StartupArgs = RemoveStartupArg(this.StartupArgs, "-i");
            if (this.StartupArgs.Length == 0)
            {
                this.StartupArgs = "-ni";
            }
            else if (!this.StartupArgs.Contains("-ni")) this.StartupArgs = "-ni " + this.StartupArgs;
        }

        /// <summary>
        /// Loads the settings of at most one "startup" section, the first one not yet loaded; the
        /// section is flagged before the fetch, so a failed fetch is not retried.
        /// </summary>
        public override void LoadStartupSettingsFromXcf()
        {
            int i = Sections.Count;
            if (i > 0)
            {
                for (int j = 0; j < i; j++)
                {
                    NodeSection section = Sections[j];
                    if (section.SectionName == "startup")
                    {
                        if (section.SectionSettingsLoaded == false)
                        {
                            section.SectionSettingsLoaded = true;
                            NveException cfgDataException = ConfigDataService.GetNodeSettings(ref section);
                            if (cfgDataException is not null)
                            {
                                NveException.HandleCfgDataException(cfgDataException, true);
                            }
                            break;
                        }
                    }
                }
            }
        }

        public override void LoadStartupOvrSettings()
        {
            // Reads the override arguments stored under "nve_startup_arguments", defaulting to an
            // empty string; UpdateNodeOverrideSettings writes the same key.
            StartupArgs = ConfigDataService.GetProjectNodeSetting(NodeID, "nve_startup_arguments", "");
        }
        public override Collection<NodeSetting> GetStartupSettings()
        {
            // Loads the startup section first if needed; returns null when no loaded startup
            // section exists.
            LoadStartupSettingsFromXcf();
            Collection<NodeSetting> settings=null;
            Int32 i = Sections.Count;
            if (i > 0)
            {
                for (int j = 0; j < i; j++)
                {
                    NodeSection section = Sections[j];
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
            return settings;
        }

        public override void LoadPortSetSettingsFromXcf()
        {
            // Asks the service to reload this node's configuration file and reports any error from
            // the callback to the common handler.
            ConfigDataService.ReLoadCfgFile(NodeID, err =>
            {
                if (err is not null)
                {
                    NveException.HandleCfgDataException(err, true);
                }
            });
        }
        public override bool UpdateNodeOverrideSettings()
        {
            bool fOk = true;  //use default assumption ok
            // The project save below runs even if this update fails; fOk reflects an error only if
            // a callback runs before the method returns.
            ConfigDataService.UpdateProjectNodeSetting(NodeID, "nve_startup_arguments", StartupArgs, err =>
            {
                if (err != null)
                {
                    NveException.HandleCfgDataException(err, true);
                    fOk = false;
                }
            });
            ConfigDataService.SaveProject(err =>
            {
                if (err != null)
                {
                    NveException.HandleCfgDataException(err, true);
                    fOk = false;
                }
            });
            return fOk;
        }

        /// <summary>
        /// Sends each setting of each section to the native ChangeNodeCfgSetting call and then
        /// saves the node's file through the service.
        /// </summary>
        public override bool UpdateNodeStartupSettings()
        //copy the settings from the source node 
        {
            Int32 nOK = 1;
            //Loop through all the settings for this node
            var val = string.Empty;
            var sect = string.Empty;
            var setting = string.Empty;

            int iNumSections = Sections.Count;
            if (iNumSections > 0)
            {
                for (int iSection = 0; iSection < iNumSections; iSection++)
                {
                    sect = Sections[iSection].SectionName;
                    int iNumSettings = Sections[iSection].Settings.Count;
                    if (iNumSettings > 0)
                    {
                        for (int iSetting = 0; iSetting < iNumSettings; iSetting++)
                        {
                            val = Sections[iSection].Settings[iSetting].Value;
                            setting = Sections[iSection].Settings[iSetting].SettingName;

                            //change the setting pointer to the value
                            bool fOK = VWF.NativeMethodAccessors.ChangeNodeCfgSetting(NodeID, sect, setting, val);
                            // The first rejected setting ends the method, leaving earlier settings
                            // changed and skipping the file save.
                            if (!fOK)
                            {
                                //some sub error here....abort
                                return false;
                            }
                        }
                    }
                }
            }

            //do the actual write to the file
            ConfigDataService.SaveProjectNode(NodeID, err =>
            {
                if (err != null)
                {
                    NveException.HandleCfgDataException(err, true);
                    nOK = 0;
                }
            });

            // False only when the save callback reported an error before this point.
            return nOK == 1;
        }
        public override string GetConfigPath()
        {
            LoadStartupSettingsFromXcf();
            var configPath = NveAppAttributes.ProjectPath;
            // The directory of a non-empty XCfg path wins over the project path; for
            // "C:\proj\n1\a.xcf" the result is "C:\proj\n1".
            if (XCfg.Length > 0)
                configPath = new FileInfo(XCfg).DirectoryName;
            return configPath;
        }

        public override void SetViewGapConfigFileName(string strBaseName)
        {
            // Null or blank input falls back to ConfigFileGapBaseName after trimming, so the file
            // name is never left empty.
            var tmpName = strBaseName?.Trim();
            if (string.IsNullOrEmpty(tmpName))
            {
                tmpName = NveAppAttributes.ConfigFileGapBaseName;
            }
            if (NodeName.Length > 0)
            {
                // The node name is prefixed only if the base name does not already begin with it,
                // ignoring case. With NodeName "Pump", "vars" becomes "Pump vars", while "pump
                // vars" stays as is.
                if (!tmpName.StartsWith(NodeName, StringComparison.CurrentCultureIgnoreCase))
                {
                    tmpName = NodeName + " " + tmpName;
                }
            }
            GapVarsCfgFile = tmpName;
        }
        public override void SetViewIOConfigFileName(string strBaseName)
        {
            var tmpName = strBaseName?.Trim();
            if (string.IsNullOrEmpty(tmpName))
            {
                // Chooses a default base name from the node's action when none is given; the
                // default label shares the InSw section, so any other action gets the InSw base
                // name.
                switch (NodeAction)
                {   //default to this name
                    default://Not defined, fall through
                    case NodeAction.InSw:
                        tmpName = NveAppAttributes.ConfigFileInSwBaseName;
                        break;
                    case NodeAction.OutSw:
                        tmpName = NveAppAttributes.ConfigFileOutSwBaseName;
                        break;
                    case NodeAction.XrefIn:
                        tmpName = NveAppAttributes.ConfigFileXrefinBaseName;
                        break;
                    case NodeAction.XrefOut:
                        tmpName = NveAppAttributes.ConfigFileXrefoutBaseName;
                        break;
                }
            }
            // The same node-name prefix rule as for the GAP file applies here, so a name that
            // already begins with the node name is not prefixed twice.
            if (NodeName.Length > 0)
            {
                if (!tmpName.StartsWith(NodeName, StringComparison.CurrentCultureIgnoreCase))
                {
                    tmpName = NodeName + " " + tmpName;
                }
            }
            IOVarsCfgFile = tmpName;
        }

    }
}
