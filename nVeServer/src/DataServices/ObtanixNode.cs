/*
 * Represents a configuration node of the Obtanix type whose startup options, a manual-start flag
 * and a model executable, live as settings in a section named "startup". Each getter returns its
 * cached field when the node has no sections. Otherwise it loads the settings, reads the value,
 * caches it and routes any read error to NveException.HandleCfgDataException. Setters write
 * through UpdateSetting only when the value changes. The override arguments are stored separately
 * as a project node setting named "nve_startup_arguments". The two Update methods persist the
 * overrides and the section settings and report success as a bool.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using nVe.Utils;
using nVe.DataServices;

namespace nVe.DataServices
{
    public class ObtanixNode : NodeItem
    {
        public ObtanixNode(IConfigDataService cfgData): base(cfgData)
        {
            NodeType = VWF.VWF_Common.EvwNodeType.evwObtanixNode;
        }

        public ObtanixNode(IConfigDataService cfgData, string name, string description) :
            base(cfgData, name, VWF.VWF_Common.EvwNodeType.evwObtanixNode, description)
        {
        }
        /// <summary>
        /// Copies the two Obtanix-specific options through the setters, so each copied value that
        /// differs from the field's initial value is also written into this node's "startup"
        /// section.
        /// </summary>
        public ObtanixNode(NodeItem ni) : base(ni)
        {
            if (ni == null)
                throw new ArgumentNullException("ni");

            SetNodeManualStart(ni.GetNodeManualStart());
            SetNodeModelExe(ni.GetNodeModelExe());
        }


        private Boolean _nodeManualStart = false;
        public override Boolean GetNodeManualStart()
        {
            NveException perr = null;
            // With no sections there is nowhere to read from, so the last value set or the false
            // default is returned.
            if (Sections.Count == 0) return _nodeManualStart; //can't get it

            LoadNodeSettings();
            // The value read here replaces the cached field, so later calls to the setter compare
            // against what the configuration holds.
            _nodeManualStart = GetSettingBool("startup", "nodemanualstart", ref perr);
            if (perr != null) NveException.HandleCfgDataException(perr, true);
            return _nodeManualStart;
        }
        public override void SetNodeManualStart(Boolean bset)
        {

            // An unchanged value skips UpdateSetting entirely, so repeated sets of the same value
            // cause no writes.
            if (_nodeManualStart == bset) return;
            _nodeManualStart = bset;
            UpdateSetting("startup", "nodemanualstart", _nodeManualStart);
        }

        private String _nodeModelExe = "";
        public override String GetNodeModelExe()
        {
            NveException perr = null;
            // With no sections the cached path is returned, which is empty until SetNodeModelExe
            // stores one.
            if (Sections.Count == 0) return _nodeModelExe; //can't get it

            LoadNodeSettings();  //should already be loaded
            _nodeModelExe = GetSetting("startup", "model", ref perr);
            if (perr != null) NveException.HandleCfgDataException(perr, true);
            return _nodeModelExe;
        }
        public override void SetNodeModelExe(String nodeModelExe)
        {
            if (_nodeModelExe == nodeModelExe) return;
            _nodeModelExe = nodeModelExe;
            UpdateSetting("startup", "model", _nodeModelExe);
        }
        /// <summary>
        /// Loads the settings of at most one "startup" section, the first one not yet loaded, and
        /// leaves sections already marked as loaded untouched.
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
                            // The section is flagged before the fetch, so a failed GetNodeSettings
                            // still counts as loaded and is not retried by later calls.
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
            // Reads the same "nve_startup_arguments" key that UpdateNodeOverrideSettings writes,
            // with an empty string when the key is absent.
            StartupArgs = ConfigDataService.GetProjectNodeSetting(NodeID, "nve_startup_arguments", "");
        }

        /// <summary>
        /// Loads the startup section first if needed; returns null when no loaded startup section
        /// exists.
        /// </summary>
        public override Collection<NodeSetting> GetStartupSettings()
        {
            LoadStartupSettingsFromXcf();
            Collection<NodeSetting> settings = null;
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
        public override bool UpdateNodeOverrideSettings()
        {
            bool fOk = true;  //use default assumption ok
            // The project is saved even when this update reports an error; either callback can
            // clear fOk, which counts only if it runs before the return.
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
        /// Pushes each setting of each section, not only "startup", through the native
        /// ChangeNodeCfgSetting call, then asks the service to write the node to its file.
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
                            // Returns on the first rejected setting, so earlier settings are
                            // already changed while later ones and the file save are skipped.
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

            // Gives false only if the save callback reported an error before this line runs.
            return nOK == 1;
        }

        public override string GetConfigPath()
        {
            LoadStartupSettingsFromXcf();
            var configPath = NveAppAttributes.ProjectPath;
            // A set XCfg path takes precedence over the project path; for a file
            // "C:\proj\n1\a.xcf" the result is "C:\proj\n1".
            if (XCfg.Length > 0)
                configPath = new FileInfo(XCfg).DirectoryName;
            return configPath;
        }
    }
}
