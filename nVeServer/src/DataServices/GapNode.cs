/*
 * Represents a node of type vwNT_Gap and reads and writes its "startup" config section through
 * paired get/set methods. While Sections is empty, each getter returns its cached field; otherwise
 * it reads the setting, stores it in the field and returns it. Setters skip unchanged values and
 * pass new ones to UpdateSetting. Several getters first call LoadStartupSettingsFromXcf, so the
 * startup section is filled from ConfigDataService once. StartupArgs is edited by the mode
 * methods, saved by UpdateNodeOverrideSettings and read back by LoadStartupOvrSettings.
 * UpdateNodeStartupSettings pushes each section's values through the native setter, then saves the
 * project node.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using nVe.Utils;
using VWF;
using VWF.VWF_Common;

namespace nVe.DataServices
{
    public class GapNode : NodeItem
    {
        #region GapNode members

        /// <summary>
        /// Each field caches one startup setting: the getter returns it while Sections is empty,
        /// and each getter call that reads a section overwrites it.
        /// </summary>
        private bool _nodeStartComs;
        private bool _nodeDisableGapVars;
        private string _nodeDll = "";
        private string _nodeIOXls = "";
        private bool _startAT;
        /// <summary>
        /// Returned until a section supplies variable_update_rate.
        /// </summary>
        private string _nodeVarUpdateRate = "250";
        private string _nodeIPs = "";
        private int _nodeControlInstance;

        #endregion

        #region GapNode constructors

        public GapNode(IConfigDataService cfgData)
            : base(cfgData)
        {
            // Only this constructor sets the type itself; the named constructor passes vwNT_Gap to
            // the base instead.
            NodeType = EvwNodeType.vwNT_Gap;
        }

        public GapNode(IConfigDataService cfgData, string name, string description)
            : base( cfgData, name, EvwNodeType.vwNT_Gap, description)
        {
        }
        public GapNode(NodeItem ni)
            : base(ni)
        {
            if (ni == null)
            {
                throw new ArgumentNullException("ni");
            }

            // Each value is read through ni's overridable getter and written through this node's
            // setter. The setter calls UpdateSetting only when the value differs from the field's
            // starting value; a copied start_coms of false matches the default, so nothing is
            // written.
            SetNodeStartComs(ni.GetNodeStartComs());
            SetNodeDll(ni.GetNodeDll());
            SetNodeIOXls(ni.GetNodeIOXls());
            SetNodeIPs(ni.GetNodeIPs());
            SetNodeManualStart(ni.GetNodeManualStart());
            SetNodeModelExe(ni.GetNodeModelExe());
            SetNodeStartAT(ni.GetNodeStartAT());
            SetNodeControlInstance(ni.GetNodeControlInstance());
            SetNodeDisableGapVars(ni.GetNodeDisableGapVars());
        }

        #endregion

        #region GapNode Properties
        public override bool GetNodeStartComs()
        {
            NveException nvex = null;
            if (Sections.Count == 0)
            {
                return _nodeStartComs;
            }
            // The field takes whatever GetSettingBool returned even when an error is then
            // reported.
            _nodeStartComs = GetSettingBool("startup", "start_coms", ref nvex);
            if (nvex != null)
            {
                NveException.HandleCfgDataException(nvex);
            }
            return _nodeStartComs;
        }
        public override void SetNodeStartComs(bool nodeStartComs)
        {
            if (_nodeStartComs == nodeStartComs)
            {
                return;
            }
            _nodeStartComs = nodeStartComs;
            UpdateSetting("startup", "start_coms", _nodeStartComs);
        }
        public override bool GetNodeDisableGapVars()
        {
            NveException nvex = null;
            if (Sections.Count == 0)
            {
                return _nodeDisableGapVars;
            }
            _nodeDisableGapVars = GetSettingBool("startup", "disable_gap_vars", ref nvex);
            if (nvex != null)
            {
                NveException.HandleCfgDataException(nvex, false); // backward compat. for versions without this setting
                // Whatever the failed read returned is replaced by false, so an absent setting
                // never turns the variables off.
                _nodeDisableGapVars = false;
            }
            return _nodeDisableGapVars;
        }
        public override void SetNodeDisableGapVars(bool nodeDisabelGapVars)
        {
            if (_nodeDisableGapVars == nodeDisabelGapVars)
            {
                return;
            }
            _nodeDisableGapVars = nodeDisabelGapVars;
            UpdateSetting("startup", "disable_gap_vars", _nodeDisableGapVars);
        }
        public override string GetNodeDll()
        {
            // Fills the startup section before it is read; once the section is flagged as loaded,
            // later calls do nothing.
            LoadStartupSettingsFromXcf();
            NveException nvex = null;
            if (Sections.Count == 0)
            {
                return _nodeDll;
            }
            _nodeDll = GetSetting("startup", "control_dll", ref nvex);
            if (nvex != null)
            {
                NveException.HandleCfgDataException(nvex);
            }
            return _nodeDll;
        }
        public override void SetNodeDll(string nodeDll)
        {
            if (_nodeDll == nodeDll)
            {
                return;
            }
            _nodeDll = nodeDll;
            UpdateSetting("startup", "control_dll", _nodeDll);
        }
        public override string GetNodeIOXls()
        {
            LoadStartupSettingsFromXcf();
            NveException nvex = null;
            if (Sections.Count == 0)
            {
                return _nodeIOXls;
            }
            _nodeIOXls = GetSetting("startup", "dynamic_io_file", ref nvex);
            if (nvex != null)
            {
                NveException.HandleCfgDataException(nvex);
            }
            return _nodeIOXls;
        }
        public override void SetNodeIOXls(string nodeIOXls)
        {
            if (_nodeIOXls == nodeIOXls)
            {
                return;
            }
            _nodeIOXls = nodeIOXls;
            UpdateSetting("startup", "dynamic_io_file", _nodeIOXls);
        }
        public override string GetNodeVarUpdateRate()
        {
            NveException nvex = null;
            if (Sections.Count == 0)
            {
                return _nodeVarUpdateRate;
            }
            _nodeVarUpdateRate = GetSetting("startup", "variable_update_rate", ref nvex);
            if (nvex != null)
            {
                NveException.HandleCfgDataException(nvex); 
            }
            return _nodeVarUpdateRate;
        }
        public override void SetNodeVarUpdateRate(string nodeVarUpdateRate)
        {
            if (_nodeVarUpdateRate == nodeVarUpdateRate)
            {
                return;
            }
            _nodeVarUpdateRate = nodeVarUpdateRate;
            UpdateSetting("startup", "variable_update_rate", _nodeVarUpdateRate);

            // Runs only after the new rate is stored. ConfigDataService is told that the rate of
            // NodeID changed. An error given to the callback is reported, and the new value stays
            // set.
            ConfigDataService.VarUpdateRateChanged(NodeID, error =>
            {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error);
                    return;
                }
                return;
            });
        }
        public override bool GetNodeStartAT()
        {
            LoadStartupSettingsFromXcf();
            NveException nvex = null;
            if (Sections.Count == 0)
            {
                return _startAT;
            }
            _startAT = GetSettingBool("startup", "start_at", ref nvex);
            if (nvex != null)
            {
                NveException.HandleCfgDataException(nvex);
            }
            return _startAT;
        }
        public override void SetNodeStartAT(bool startAT)
        {
            if (_startAT == startAT)
            {
                return;
            }
            _startAT = startAT;
            UpdateSetting("startup", "start_at", _startAT);
        }
        public override string GetNodeIPs()
        {
            NveException nvex = null;
            if (Sections.Count == 0)
            {
                return _nodeIPs;
            }
            // a missing setting is ignored for backward compatibility
            _nodeIPs = GetSetting("startup", "ips", ref nvex);
            return _nodeIPs;
        }
        public override void SetNodeIPs(string nodeIPs)
        {
            if (_nodeIPs == nodeIPs)
            {
                return;
            }
            _nodeIPs = nodeIPs;
            UpdateSetting("startup", "ips", _nodeIPs);
        }
        public override int GetNodeControlInstance()
        {
            NveException nvex = null;
            if (Sections.Count == 0)
            {
                return _nodeControlInstance;
            }
            // A read error leaves the cached instance unchanged and is not reported. Otherwise the
            // text is parsed with the invariant culture, so "3" gives 3.
            string str = GetSetting("startup", "control_instance", ref nvex);
            if (nvex == null)
            {
                _nodeControlInstance = Convert.ToInt32(str, CultureInfo.InvariantCulture);
            }
            return _nodeControlInstance;
        }
        public override void SetNodeControlInstance(int controlInstance)
        {
            // Unlike the other setters, there is no equality check, so every call writes
            // control_instance; 5 is written as "5".
            _nodeControlInstance = controlInstance;
            UpdateSetting("startup", "control_instance", string.Format("{0}", _nodeControlInstance));
        }
        #endregion GapNode Properties

        #region GapNode Methods

        public override void SetInternalMode()
        {
            // An empty argument string becomes just "-i"; otherwise "-i" is put in front once,
            // after a "-ni" flag is removed.
            StartupArgs = RemoveStartupArg(StartupArgs, "-ni");
            if (StartupArgs.Length == 0)
            {
                StartupArgs = "-i";
            }
            else if (!StartupArgs.Contains("-i"))
            {
                StartupArgs = "-i " + StartupArgs;
            }
        }
        /// <summary>
        /// Mirror of SetInternalMode with the flags swapped: "-i" is removed, and "-ni" is put in
        /// front once, or used alone when nothing else remains.
        /// </summary>
        public override void SetExternalMode()
        {
            StartupArgs = RemoveStartupArg(StartupArgs, "-i");
            if (StartupArgs.Length == 0)
            {
                StartupArgs = "-ni";
            }
            else if (!StartupArgs.Contains("-ni"))
            {
                StartupArgs = "-ni " + StartupArgs;
            }
        }
        /// <summary>
        /// load the startup section from the config file if it hasn't been loaded
        ///  called by Control with the business layer ( to save time)
        ///  called by GetAllNodeSettings with the data layer
        /// </summary>

        public override void LoadStartupSettingsFromXcf()
        {
            int nSections = Sections.Count;
            if (nSections > 0)
            {
                for (int i = 0; i < nSections; i++)
                {
                    NodeSection section = Sections[i];
                    // Only the first startup section not yet flagged is loaded. The flag is set
                    // before GetNodeSettings runs, so a failed load is reported and is not tried
                    // again on later calls.
                    if (section.SectionName == "startup" && !section.SectionSettingsLoaded)
                    {
                        section.SectionSettingsLoaded = true;
                        NveException error = ConfigDataService.GetNodeSettings(ref section);
                        if (error != null)
                        {
                            NveException.HandleCfgDataException(error, true);
                            return;
                        }
                        break;
                    }
                }
            }
        }
        public override void LoadStartupOvrSettings()
        {
            // Replaces StartupArgs with the project-level nve_startup_arguments value for NodeID,
            // the same setting that UpdateNodeOverrideSettings writes.
            StartupArgs = ConfigDataService.GetProjectNodeSetting(NodeID, "nve_startup_arguments", "");
        }

        public override Collection<NodeSetting> GetStartupSettings()
        {
            LoadStartupSettingsFromXcf();
            Collection<NodeSetting> settings = null;
            int nSections = Sections.Count;
            if (nSections > 0)
            {
                for (int i = 0; i < nSections; i++)
                {
                    NodeSection section = Sections[i];
                    // Because loading sets the flag even when it fails, the startup section
                    // qualifies after any load attempt. With no sections, or no flagged startup
                    // section, the result is null.
                    if (section.SectionName == "startup" && section.SectionSettingsLoaded)
                    {
                        settings = section.Settings;
                        break;
                    }
                }
            }
            return settings;
        }
        public override void LoadPortSetSettingsFromXcf()
        {
            // The whole config file of NodeID is reloaded; errors are only passed to the handler.
            ConfigDataService.ReLoadCfgFile(NodeID, err => 
            {
                if (err != null)
                {
                    NveException.HandleCfgDataException(err);
                    return;
                }
            });
        }
        public override bool UpdateNodeOverrideSettings()
        {
            // ok starts true and is cleared by either callback that receives an error; SaveProject
            // is called even after the first update reported one.
            bool ok = true;
            // update the project settings                         
            ConfigDataService.UpdateProjectNodeSetting(NodeID, "nve_startup_arguments", StartupArgs, err => { if (err != null) { NveException.HandleCfgDataException(err); ok =false; } });
            ConfigDataService.SaveProject(err => { if (err != null) { NveException.HandleCfgDataException(err); ok =false; } });
            return ok;
        }

        public override bool UpdateNodeStartupSettings()     
        {
            // nOK stays 1 while every write succeeds. The outer loop also tests it, so the break
            // in the inner loop ends the section loop as well.
            int nOK = 1;
            string val = string.Empty;
            string section = string.Empty;
            string setting = string.Empty;
            int nSections = Sections.Count;
            if (nSections > 0)
            {
                for (int i = 0; i < nSections && nOK == 1; i++)
                {
                    section = Sections[i].SectionName;
                    int nSettings = Sections[i].Settings.Count;
                    if (nSettings > 0)
                    {
                        for (int j = 0; j < nSettings; j++)
                        {
                            // update the in-memory node settings
                            val = Sections[i].Settings[j].Value;
                            setting = Sections[i].Settings[j].SettingName;
                            // A failed change stops the remaining writes and makes the result
                            // false; the project node is still saved.
                            bool ok = VWF.NativeMethodAccessors.ChangeNodeCfgSetting(NodeID, section, setting, val);

                            if (!ok)
                            {
                                nOK = 0;
                                break;
                            }
                        }               
                    }
                }
            }
            // The save is always called, even after a failed write, and a save error also makes
            // the result false.
            ConfigDataService.SaveProjectNode(NodeID, err => { if (err != null) { NveException.HandleCfgDataException(err); nOK = 0; } });
            return (nOK == 1);
        }
        public override string GetConfigPath()
        {
            LoadStartupSettingsFromXcf();

            // default config path
            string xcfn = NveAppAttributes.ProjectPath;
            // A set XCfg takes precedence through its directory: for C:\Work\a.xcf the result is
            // C:\Work. Otherwise the project path is used.
            if (XCfg.Length > 0)
            {
                FileInfo fi = new FileInfo(XCfg);
                xcfn = fi.DirectoryName;
            }
            return xcfn;
        }

        public override void SetViewGapConfigFileName(string strBaseName)
        {
            // Null or blank input falls back to the default gap base name. NodeName and a space
            // are then put in front unless the name already starts with NodeName, ignoring case.
            // With NodeName "G1", "vars" gives "G1 vars", while "g1 vars" stays as it is.
            string gapFileName = strBaseName?.Trim();
            if (string.IsNullOrEmpty(gapFileName))
            {
                gapFileName = NveAppAttributes.ConfigFileGapBaseName;
            }
            if (NodeName.Length > 0 && !gapFileName.StartsWith(NodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                gapFileName = NodeName + " " + gapFileName;
            }
            GapVarsCfgFile = gapFileName;
        }

        public override void SetViewIOConfigFileName(string strBaseName)
        {
            string ioFileName = strBaseName?.Trim();
            if (string.IsNullOrEmpty(ioFileName))
            {
                // The default base name depends on NodeAction; any action not listed gets the InSw
                // name.
                switch (NodeAction)
                {
                    case NodeAction.InSw:
                        ioFileName = NveAppAttributes.ConfigFileInSwBaseName;
                        break;
                    case NodeAction.OutSw:
                        ioFileName = NveAppAttributes.ConfigFileOutSwBaseName;
                        break;
                    case NodeAction.XrefIn:
                        ioFileName = NveAppAttributes.ConfigFileXrefinBaseName;
                        break;
                    case NodeAction.XrefOut:
                        ioFileName = NveAppAttributes.ConfigFileXrefoutBaseName;
                        break;

                    default:
                        ioFileName = NveAppAttributes.ConfigFileInSwBaseName;
                        break;
                }
            }
            // Same prefix rule as for the gap file name.
            if (NodeName.Length > 0 && !ioFileName.StartsWith(NodeName, StringComparison.CurrentCultureIgnoreCase))
            {
                ioFileName = NodeName + " " + ioFileName;
            }
            IOVarsCfgFile = ioFileName;
        }
        #endregion GapNode Methods
    }
}
