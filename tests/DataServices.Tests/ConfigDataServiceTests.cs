using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using nVe.DataServices;
using nVe.Utils;
using OfficeOpenXml;
using VWF;
using VWF.VWF_Common;
using Xunit;
using static DataServices.Tests.Jobs;

namespace DataServices.Tests
{
    /// <summary>
    /// ConfigDataService as nVe's view models call it, through the engine stand-in, on project folders
    /// written in the engine's project format.
    /// </summary>
    public class ConfigDataServiceTests
    {
        const string Gap = "[startup]\ncontrol_dll=gap1.dll\ndynamic_io_file=io.xlsx\n";
        const EvwNodeType GapType = EvwNodeType.VWF_GAP_NODE, Obtanix = EvwNodeType.VWF_OBTANIXMODEL_NODE;

        /// <summary>
        /// MainViewModel.OpenNveProjectFile: the project opens without error.
        /// </summary>
        static ConfigDataService Open(TestProject p)
        {
            var cds = new ConfigDataService();
            Assert.Null(Got<ProjectItem>(cb => cds.OpenProject(p.File, cb)).Error);
            return cds;
        }

        static NodeItem[] Nodes(ConfigDataService cds)
        {
            var nodes = Got<NodeItem[]>(cds.GetProjectNodes);
            Assert.Null(nodes.Error);
            return nodes.Value;
        }

        [Fact]
        public void CreateProject_SettingsAndDescription_SavedAndReadBackOnOpen()
        {
            using (var p = new TestProject())
            {
                // DlgProjectOverviewViewModel.CreateNewProject, then SaveProjectSettings and SaveNveProjectFile
                var cds = new ConfigDataService();
                ProjectItem told = null;
                cds.GetProject((item, e) => told = item);
                var prj = new ProjectItem("Line1", p.Dir, "First line") { FilePath = Path.Combine(p.Dir, "Line1.nveprj") };
                NveException ex = null;
                cds.CreateProject(prj, ref ex);
                Assert.Null(ex);
                Assert.Same(prj, told);
                Assert.Equal("no", cds.GetProjectSetting("ShowInfo", "no", "Show info logs"));
                Ok(cb => cds.UpdateProjectSetting("ShowInfo", "yes", cb));
                Ok(cb => cds.UpdateProjectDescr("Second line", cb));
                Ok(cds.SaveProject);
                Ok(cds.CloseProject);

                Assert.Equal("Line1", Got<ProjectItem>(cb => cds.OpenProject(prj.FilePath, cb)).Value.Name);
                Assert.Equal("Second line", cds.GetProjectDescr());
                Assert.Equal("yes", cds.GetProjectSetting("ShowInfo", "no", "Show info logs"));

                cds.CreateProject(null, ref ex);
                Assert.Equal("Project cannot be null", ex.Message);
                ex = null;
                cds.CloseProject(e => { });
                cds.CreateProject(prj, ref ex);
                Assert.Equal("failed to create: " + p.Dir, ex.Message);
            }
        }

        [Fact]
        public void OpenProject_MissingOrMalformedFile_IsReported()
        {
            using (var p = new TestProject())
            {
                var cds = new ConfigDataService();
                foreach (var file in new[] { Path.Combine(p.Dir, "None.nveprj"), p.Write("Bad.nveprj", "[Node1]\nnodename=GAP1\n") })
                {
                    NveException err = null;
                    cds.OpenProject(file, (item, e) => { Assert.Null(item); err = e; });
                    Assert.Equal("Failed to load project: " + file + ". Refer to the LogView for details", err.Message);
                }
                Assert.Equal("Project File is invalid", Assert.Throws<NveException>(() => cds.GetProjectDescr()).Message);
                Assert.Equal("No Project is Loaded", Got<ProjectItem>(cds.GetProject).Error.Message);
            }
        }

        [Fact]
        public void OpenProject_LoadsTypedNodes_CountsAndFirstNodes()
        {
            using (var p = new TestProject().Node("Model1", Obtanix, "[startup]\nmodel=model1.exe\n")
                .Node("EGD1", EvwNodeType.VWF_EGD_NODE).Node("GAP1", GapType, Gap))
            {
                var cds = Open(p);
                var nodes = Nodes(cds);
                Assert.Equal(new[] { typeof(ObtanixNode), typeof(EgdControlNode), typeof(GapNode) }, nodes.Select(n => n.GetType()));
                Assert.Equal("gap1.dll", nodes[2].GetNodeDll());
                Assert.Equal(1, cds.GetNumberOfNodes(GapType));
                Assert.Equal(2, cds.GetNumberOfControlNodes());
                Assert.Equal("GAP1", cds.GetFirstGAPNode().NodeName);
                Assert.Equal("EGD1", cds.GetFirstControlNode().NodeName);
                // OpenProject makes each node's instance its node number
                Assert.Equal("3", cds.GetProjectNodeSetting(3, "instance", ""));
            }
        }

        [Fact]
        public void SaveAsProject_CopiesProjectAndNodeFileUnderTheNewName()
        {
            using (var p = new TestProject().Node("GAP1", GapType, Gap).Node("GAP2", GapType, "[startup]\ncontrol_dll=gap2.dll\n"))
            {
                var cds = Open(p);
                var copy = Path.Combine(p.Dir, "Copy.nveprj");
                Ok(cb => cds.SaveAsProject(copy, cb));
                Assert.Equal(copy, Got<ProjectItem>(cds.GetProject).Value.FilePath);
                Assert.Equal("Copy", cds.GetProjectSetting("name", "", ""));
                Assert.Equal("Copy.nvenode", cds.GetProjectNodeSetting(1, "configfile", ""));
                Assert.Contains("control_dll=gap1.dll", File.ReadAllText(Path.Combine(p.Dir, "Copy.nvenode")));
                Assert.Contains("configfile=GAP1.nvenode", File.ReadAllText(p.File));
                // a second node in the same folder gets its own copy
                Assert.Equal("Copy_GAP2.nvenode", cds.GetProjectNodeSetting(2, "configfile", ""));
                Assert.Contains("control_dll=gap2.dll", File.ReadAllText(Path.Combine(p.Dir, "Copy_GAP2.nvenode")));

                Fails("Invalid project file name: NoDot", cb => cds.SaveAsProject(Path.Combine(p.Dir, "NoDot"), cb));
            }
        }

        [Fact]
        public void DeleteProject_RemovesProjectAndNodeFiles_NotWhileOpen()
        {
            using (var p = new TestProject().Node("GAP1", GapType, Gap))
            {
                var cds = Open(p);
                Fails("Failed to delete " + p.File + " or a configuration file for one of the nodes", cb => cds.DeleteProject(p.File, cb));
                // MainViewModel.DeleteNveProjectFile closes the open project first
                Ok(cds.CloseProject);
                Ok(cb => cds.DeleteProject(p.File, cb));
                Assert.False(File.Exists(p.File) || File.Exists(Path.Combine(p.Dir, "GAP1.nvenode")));
            }
        }

        [Fact]
        public void ValidateProject_MissingNodeFileReplaced_LegacySnapshotsRenamed()
        {
            using (var p = new TestProject().Node("GAP1", GapType, Gap))
            {
                // MainViewModel.OpenNveProjectFile's validation loop
                var cds = new ConfigDataService();
                var moved = Path.Combine(p.Dir, "Moved.nvenode");
                File.Move(Path.Combine(p.Dir, "GAP1.nvenode"), moved);
                string failed = "";
                Assert.Equal(EvmReturnCodes.ERRVMCFGISMISSING, cds.ValidateProject(p.File, ref failed));
                Assert.Equal("GAP1", failed);
                Assert.False(cds.ReplaceConfigFile(p.File, "GAP9", moved));
                Assert.True(cds.ReplaceConfigFile(p.File, "GAP1", moved));

                p.Write("Snapshots/Start.snp", "[Snapshot]\ntime=0\n");
                Assert.Equal(EvmReturnCodes.ERRDLLREQNEWEXT, cds.ValidateProject(p.File, ref failed));
                Assert.Equal(EvmReturnCodes.EVMSUCCESS, cds.UpdateNsiExt(p.File));
                Assert.True(File.Exists(Path.Combine(p.Dir, "Snapshots", "Start.nsi")));
                Assert.Equal(EvmReturnCodes.EVMSUCCESS, cds.ValidateProject(p.File, ref failed));
            }
        }

        [Fact]
        public void NodeSectionsAndSettings_UpdatedSavedAndReloaded()
        {
            using (var p = new TestProject().Node("GAP1", GapType, Gap))
            {
                var cds = Open(p);
                // NodeItemViewModel reads the sections, NodeSectionViewModel their settings
                var sections = Got<NodeSection[]>(cb => cds.GetSections(new GapNode(cds) { NodeID = 1 }, cb)).Value;
                Assert.Equal("startup", sections.Single().SectionName);
                Assert.Equal(new[] { "control_dll=gap1.dll", "dynamic_io_file=io.xlsx" },
                    Got<NodeSetting[]>(cb => cds.GetSettings(sections[0], cb)).Value.Select(x => x.SettingName + "=" + x.Value));
                NveException ex = null;
                Assert.Equal("dynamic_io_file", cds.GetNodeSetting(1, 1, 2, "startup", ref ex).SettingName);
                Assert.Equal("250", cds.GetNodeSettingEx(1, "startup", "variable_update_rate", "250", "int", "", "ms", "0", "1000", ref ex).Value);

                // PortSettingViewModel changes a setting; GapNode saves and reloads its node file
                Assert.Null(cds.UpdateNodeSetting(1, "startup", "control_dll", "gap2.dll"));
                Ok(cb => cds.UpdateNodeSetting(1, "startup", "start_coms", "1", cb));
                Ok(cb => cds.SaveProjectNode(1, cb));
                var file = Path.Combine(p.Dir, "GAP1.nvenode");
                var text = File.ReadAllText(file);
                Assert.Contains("control_dll=gap2.dll", text);
                Assert.Contains("variable_update_rate=250", text);
                File.WriteAllText(file, text.Replace("gap2.dll", "gap3.dll"));
                Ok(cb => cds.ReLoadCfgFile(1, cb));
                Assert.Equal("gap3.dll", cds.GetNodeSettingEx(1, "startup", "control_dll", "", "", "", "", "", "", ref ex).Value);

                Assert.Equal("Node ID is not set.", Got<NodeSection[]>(cb => cds.GetSections(new GapNode(cds), cb)).Error.Message);
                Assert.Equal("Section number is not valid", Got<NodeSetting[]>(cb => cds.GetSettings(new NodeSection(1, 0, "startup"), cb)).Error.Message);
                Assert.Equal("Failed to change: 9 section: startup setting: x value: 1", cds.UpdateNodeSetting(9, "startup", "x", "1").Message);
                Fails("Could not load project node config", cb => cds.ReLoadCfgFile(9, cb));
            }
        }

        [Fact]
        public void UpdateNode_WritesNameDescriptionStartupArgsAndSettings()
        {
            using (var p = new TestProject().Node("GAP1", GapType, Gap))
            {
                // DlgNodePropertiesViewModel edits the node and calls UpdateNode
                var cds = Open(p);
                var node = cds.GetFirstGAPNode();
                node.NodeName = "Boiler";
                node.Description = "Boiler control";
                node.SetInternalMode();
                node.SetNodeDll("boiler.dll");
                Ok(cb => cds.UpdateNode(node, cb));
                Assert.Equal("Boiler", cds.GetProjectNodeSetting(1, "nodename", ""));
                Assert.Equal("Boiler control", cds.GetProjectNodeSetting(1, "description", ""));
                Assert.Contains("nve_startup_arguments=-i", File.ReadAllText(p.File));
                Assert.Contains("control_dll=boiler.dll", File.ReadAllText(Path.Combine(p.Dir, "GAP1.nvenode")));

                Fails("Cannot update Node. No node is specified", cb => cds.UpdateNode(null, cb));
                Fails("Cannot update project setting: num_ips for node (9).", cb => cds.UpdateProjectNodeSetting(9, "num_ips", "2", cb));
            }
        }

        [Fact]
        public void CreateProjectNode_EachNodeKind_SavedWithTheProject()
        {
            using (var p = new TestProject())
            {
                var cds = Open(p);
                // DlgAddNodeViewModel: a typed item of the chosen kind, filled from the dialog's fields
                NodeItem Item(NodeItem n, string name)
                {
                    n.NodeName = name;
                    n.Description = name + " node";
                    n.XCfg = Path.Combine(p.Dir, name + ".nvenode");
                    return n;
                }
                var gap = Item(new GapNode(cds), "GAP1");
                gap.SetNodeDll("gap1.dll");
                gap.SetNodeIOXls("io.xlsx");
                var uc = Item(new UserControlNode(cds), "UC1");
                uc.SetNodeDll("uc1.dll");
                var obx = Item(new ObtanixNode(cds), "OBX1");
                obx.SetNodeModelExe("plant.exe");
                var ext = Item(new ExternalModelNode(cds), "EXT1");
                ext.SetNodeModelExe("sim.exe");
                ext.SetNodeModelExeArguments("-fast");
                var egdm = Item(new EgdModelNode(cds), "EGDM1");
                egdm.SetNodeEgdDefinition("egd.xlsx");
                uint id = 0;
                foreach (var n in new[] { gap, uc, Item(new EgdControlNode(cds), "EGDC1"), obx, ext, egdm })
                {
                    var ni = Got<NodeItem>(cb => cds.CreateProjectNode(n, cb));
                    Assert.Null(ni.Error);
                    Assert.Equal((n.GetType(), ++id), (ni.Value.GetType(), ni.Value.NodeID));
                }
                Assert.Contains("control_dll=gap1.dll", File.ReadAllText(gap.XCfg));
                Assert.Contains("model=plant.exe", File.ReadAllText(obx.XCfg));
                Assert.Contains("model_args=-fast", File.ReadAllText(ext.XCfg));
                Assert.Contains("egd_definition=egd.xlsx", File.ReadAllText(egdm.XCfg));
                Assert.Equal("OBX1 node", cds.GetProjectNodeSetting(4, "description", ""));

                cds.CloseProject(e => { });
                cds = Open(p);
                Assert.Equal(new[] { "GAP1", "UC1", "EGDC1", "OBX1", "EXT1", "EGDM1" }, Nodes(cds).Select(n => n.NodeName));
                Assert.Equal(3, cds.GetNumberOfControlNodes());

                Assert.Equal("Node to add was not specified", Got<NodeItem>(cb => cds.CreateProjectNode(null, cb)).Error.Message);
                Assert.Equal("Failed to Add node: " + gap.XCfg, Got<NodeItem>(cb => cds.CreateProjectNode(Item(new GapNode(cds), "GAP1"), cb)).Error.Message);
            }
        }

        [Fact]
        public void GetStartupSettings_SectionsReadButNotLoaded_LoadsThem()
        {
            using (var p = new TestProject().Node("GAP1", GapType, Gap).Node("UC1", EvwNodeType.VWF_USERCONTROL_NODE, Gap)
                .Node("EGDC1", EvwNodeType.VWF_EGD_NODE, "[startup]\negd_definition=egd.xlsx\n").Node("OBX1", Obtanix, "[startup]\nmodel=plant.exe\n")
                .Node("EXT1", EvwNodeType.VWF_EXTERNALMODEL_NODE, "[startup]\nmodel=sim.exe\n").Node("EGDM1", EvwNodeType.VWF_MOKU_EGD_MODEL_NODE, "[startup]\negd_definition=egd.xlsx\n"))
            {
                // PortSetCfgViewModel.ResetView reads a node's sections; DlgNodePropertiesViewModel then lists its startup settings
                var cds = Open(p);
                uint id = 0;
                foreach (var n in new NodeItem[] { new GapNode(cds), new UserControlNode(cds), new EgdControlNode(cds), new ObtanixNode(cds), new ExternalModelNode(cds), new EgdModelNode(cds) })
                {
                    n.NodeID = ++id;
                    Assert.Null(Got<NodeSection[]>(cb => cds.GetSections(n, cb)).Error);
                    Assert.Equal((n.GetType(), true), (n.GetType(), n.GetStartupSettings()?.Count > 0));
                }
            }
        }

        [Fact]
        public void StartupModes_SwitchingReplacesTheOtherFlag_CopiesKeepStartAtAndGapVarsFile()
        {
            var cds = new ConfigDataService();
            foreach (var n in new NodeItem[] { new GapNode(cds), new UserControlNode(cds) })
            {
                n.StartupArgs = "-ni -x 3";
                n.SetInternalMode();
                Assert.Equal("-i -x 3", n.StartupArgs);
                n.SetExternalMode();
                Assert.Equal("-ni -x 3", n.StartupArgs);
            }

            // ConfigDataService.CreateProjectNode copies the Add Node dialog's node into a typed item
            var gap = new GapNode(cds) { GapVarsCfgFile = "gapvars.xlsx" };
            gap.SetNodeStartAT(true);
            var copy = new GapNode(gap);
            Assert.True(copy.GetNodeStartAT());
            Assert.Equal("gapvars.xlsx", copy.GapVarsCfgFile);
        }

        [Fact]
        public void RemoveProjectNode_ThenAddProjectNode_AddsItsNodeFileBack()
        {
            using (var p = new TestProject().Node("Model1", Obtanix))
            {
                var cds = Open(p);
                var gap = new GapNode(cds) { NodeName = "GAP1", XCfg = Path.Combine(p.Dir, "GAP1.nvenode") };
                gap.SetNodeDll("gap1.dll");
                Assert.Null(Got<NodeItem>(cb => cds.CreateProjectNode(gap, cb)).Error);
                // MainViewModel's remove node command, then DlgAddNodeViewModel.AddExistingXcfNode on its file
                Ok(cb => cds.RemoveProjectNode(cds.GetFirstGAPNode(), cb));
                Assert.Equal(0, cds.GetNumberOfNodes(GapType));
                var added = Got<NodeItem>(cb => cds.AddProjectNode(Path.Combine(p.Dir, "GAP1.nvenode"), "GAP1", cb)).Value;
                Assert.IsType<GapNode>(added);
                Assert.Equal(2u, added.NodeID);
                Assert.Equal("gap1.dll", cds.GetFirstGAPNode().GetNodeDll());

                Assert.Equal("Failed to Add node. Configuration file name is empty", Got<NodeItem>(cb => cds.AddProjectNode("", "X", cb)).Error.Message);
                var none = Path.Combine(p.Dir, "None.nvenode");
                Assert.Equal("Failed to Add node: " + none, Got<NodeItem>(cb => cds.AddProjectNode(none, "X", cb)).Error.Message);
                Fails("Failed to Remove node (9) :x", cb => cds.RemoveProjectNode(new NodeItem(cds) { NodeID = 9, XCfg = "x" }, cb));
            }
        }

        [Fact]
        public void ChangeNodeOrder_MovesTheNode_ResetProjectNodesClearsTheCache()
        {
            using (var p = new TestProject().Node("A", GapType).Node("B", GapType).Node("C", GapType))
            {
                // MainTreeViewModel's drag and drop of a node
                var cds = Open(p);
                Assert.True(cds.ChangeNodeOrder(3, 1));
                Assert.Equal(new[] { "C", "A", "B" }, Nodes(cds).Select(n => n.NodeName));
                Assert.Equal("1", cds.GetProjectNodeSetting(1, "instance", ""));
                Assert.False(cds.ChangeNodeOrder(1, 9));
                Ok(cds.ResetProjectNodes);
                Assert.Empty(Got<ProjectItem>(cds.GetProject).Value.NodeItems);
                Fails("no project is loaded", new ConfigDataService().ResetProjectNodes);
            }
        }

        [Fact]
        public void IpNumbers_SetPerSlotAndReadBack_AvailableIPs()
        {
            using (var p = new TestProject().Node("GAP1", GapType).Node("Model1", Obtanix))
            {
                // DlgIPSettingsViewModel
                var cds = Open(p);
                Ok(cb => cds.UpdateProjectNodeSetting(1, "num_ips", "2", cb));
                Assert.Equal(2, cds.GetNumIpsSupported(1));
                Assert.Equal(0, cds.GetNumIpsSupported(2));
                Assert.Contains("127.0.0.1", cds.GetAvailableIPs());
                Ok(cb => cds.SetIpNumbers(1, new Collection<IPSetting> { new IPSetting { IP = "127.0.0.1", Number = 1 }, new IPSetting { IP = "127.0.0.2", Number = 2 } }, cb));
                Assert.Equal(new[] { "1 127.0.0.1", "2 127.0.0.2" }, Got<Collection<IPSetting>>(cb => cds.GetIpNumbers(1, cb)).Value.Select(i => i.Number + " " + i.IP));

                Fails("Could not update IP settings for node: 2", cb => cds.SetIpNumbers(2, new Collection<IPSetting> { new IPSetting { IP = "127.0.0.1", Number = 1 } }, cb));
                Assert.Equal("Could not read IP Numbers for node: 2", Got<Collection<IPSetting>>(cb => cds.GetIpNumbers(2, cb)).Error.Message);
                Fails("List of IPs to set was empty", cb => cds.SetIpNumbers(1, null, cb));
            }
        }

        [Fact]
        public void Archives_QuestionsFromTheProjectFiles_ArchiveHoldsTheChosenParts_LogZip()
        {
            using (var p = new TestProject().Node("GAP1", GapType, Gap).Node("Model1", Obtanix, "[startup]\nmodel=model1.exe\n", "Model1/Model1.nvenode"))
            {
                foreach (var f in new[] { "plant.gap4", "Tools/panel.wtool", "start.bat", "Model1/model1.exe", "Model1/helper.exe", "Model1/Hot.nsi" })
                    p.Write(f, f);
                // MainViewModel's runtime archive command, then DlgCreateRTArchiveViewModel
                var cds = Open(p);
                Nodes(cds);
                var ao = new ArchiveOptions();
                Assert.True(cds.GetRuntimeArchiveCommandQuestions(p.Dir, ao, e => Assert.Null(e)));
                Assert.Equal(new[] { true, true, false, true, true },
                    new[] { ao.ToolkitFiles, ao.LegacyFiles, ao.ControlAssistantFiles, ao.ExtraModels, ao.SnapshotFiles });
                Assert.Equal(new[] { Path.Combine(p.Dir, "plant.gap4") }, ao.GapFiles);
                ao.LegacyFiles = false;
                var zip = Path.Combine(p.Dir, "rt.zip");
                Ok(cb => cds.CreateRuntimeArchive(zip, ao, cb));
                var prefix = Path.GetFileName(p.Dir) + "/";
                using (var z = new ZipArchive(File.OpenRead(zip)))
                    Assert.Equal(new[] { "Demo.nveprj", "GAP1.nvenode", "Model1/Hot.nsi", "Model1/Model1.nvenode", "Model1/helper.exe", "Model1/model1.exe", "Tools/panel.wtool", "plant.gap4" },
                        z.Entries.Select(x => x.FullName.Replace('\\', '/').Replace(prefix, "")).OrderBy(x => x, StringComparer.Ordinal));

                var logs = Path.Combine(p.Dir, "logs.zip");
                Ok(cb => cds.CreateLogZip(logs, cb));
                using (var z = new ZipArchive(File.OpenRead(logs)))
                    Assert.Contains(z.Entries, x => x.Name == "nVe.log");

                Fails("Must specify an archive name", cb => cds.CreateLogZip(null, cb));
                Fails("Must specify archive options", cb => cds.CreateRuntimeArchive(zip, null, cb));
                Fails("Can only create an archive when a project is open", cb => new ConfigDataService().GetRuntimeArchiveCommandQuestions(p.Dir, new ArchiveOptions(), cb));
            }
        }

        [Fact]
        public void ArchiveQuestions_NodeFilesInTheProjectFolder_AreAnswered()
        {
            using (var p = new TestProject().Node("Model1", Obtanix, "[startup]\nmodel=model1.exe\n").Node("UC1", EvwNodeType.VWF_USERCONTROL_NODE, Gap))
            {
                p.Write("helper.exe", "helper.exe");
                p.Write("Hot.nsi", "Hot.nsi");
                var cds = Open(p);
                Nodes(cds);
                var ao = new ArchiveOptions();
                Assert.True(cds.GetRuntimeArchiveCommandQuestions(p.Dir, ao, e => Assert.Null(e)));
                Assert.True(ao.ExtraModels && ao.SnapshotFiles);
            }
        }

        [Fact]
        public void ATInfo_SetIsReadBack()
        {
            string AtInfo(ConfigDataService c)
            {
                var got = "not called";
                c.GetATInfo((port, ip, e) => got = e?.Message ?? port + " " + ip);
                return got;
            }
            Assert.Equal("Cannot read AT Setting. No Project is Loaded", AtInfo(new ConfigDataService()));
            using (var p = new TestProject())
            {
                // DlgConfigATViewModel
                var cds = Open(p);
                Ok(cb => cds.SetATInfo(5150, "127.0.0.1", cb));
                Assert.Equal("5150 127.0.0.1", AtInfo(cds));
            }
        }

        static readonly string[] GapHeader = { "Index", "GAP Block Name", "Description", "Model Variable", "Rules", "Extra Rules", "Comment",
            "K0", "K1", "K2", "A4", "A20", "C0", "C1", "C2", "Usage", "Group", "Units", "Desc", "GAP Block Type", "Data Type", "WX" };

        static string[] GapRow(string block, string variable, string blockType)
        {
            var row = GapHeader.Select(h => "").ToArray();
            row[0] = "1";
            row[1] = block;
            row[2] = block + " description";
            row[3] = variable;
            row[4] = "DIRECT";
            row[19] = blockType;
            row[20] = "A";
            return row;
        }

        static string[][] General(string interfaceFile) =>
            Enumerable.Range(0, 7).Select(i => new[] { "" }).Concat(new[] { new[] { "Interface", "", interfaceFile } }).ToArray();

        static string[][] Column(params string[] values) =>
            new[] { new[] { "Model Variable" } }.Concat(values.Select(v => new[] { v })).Concat(new[] { new[] { "END_OF_VARS" } }).ToArray();

        static void Book(string file, params (string Name, string[][] Rows)[] sheets)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var pck = new ExcelPackage())
            {
                foreach (var sheet in sheets)
                {
                    var ws = pck.Workbook.Worksheets.Add(sheet.Name);
                    for (int r = 0; r < sheet.Rows.Length; r++)
                        for (int c = 0; c < sheet.Rows[r].Length; c++)
                            ws.Cells[r + 1, c + 1].Value = sheet.Rows[r][c];
                }
                pck.SaveAs(new FileInfo(file));
            }
        }

        [Fact]
        public void Spreadsheets_ValidatedAgainstTheirInterfaceFile()
        {
            using (var p = new TestProject().Node("GAP1", GapType, "[startup]\ndynamic_io_file=io.xlsx\n"))
            {
                Book(Path.Combine(p.Dir, "XREF.xlsx"), ("XREFIN", Column("PUMP_SPEED")), ("XREFOUT", Column("VALVE_CMD")));
                foreach (var (file, output) in new[] { ("io.xlsx", "VALVE_CMD"), ("bad.xlsx", "VALVE_OPEN") })
                    Book(Path.Combine(p.Dir, file), ("General", General("XREF.xlsx")), ("Gap Inputs", new[] { GapHeader, GapRow("PUMP.SPD", "pump_speed", "AI") }),
                        ("Gap Outputs", new[] { GapHeader, GapRow("VALVE.V1", output, "AO") }));
                string[] egdHeader = { "Index", "Model Variable", "Data Type" };
                Book(Path.Combine(p.Dir, "defs", "egd.xlsx"), ("General", General("../XREF.xlsx")),
                    ("Producer", new[] { egdHeader, new[] { "1", "VALVE_CMD", "A" } }), ("Consumer", new[] { egdHeader, new[] { "1", "PUMP_SPEED", "A" } }));
                var cds = Open(p);
                var log = Path.Combine(p.Dir, "check.log");

                // DlgSpreadsheetViewModel, MainViewModel's validate command, DlgNodePropertiesViewModel's EGD checks
                Assert.True(cds.ValidateIoSpreadsheet(log, Path.Combine(p.Dir, "io.xlsx"), out _, out _, e => Assert.Null(e)));
                Assert.True(cds.ValidateSpreadsheets(log, out _, out _, e => Assert.Null(e)));
                Assert.True(cds.ValidateEgdCSpreadsheet("defs/egd.xlsx", p.Dir, e => Assert.Null(e)));
                // the control produces what a model consumes
                Assert.Contains("VALVE_CMD is not in XREFIN", Run(cb => Assert.False(cds.ValidateEgdMSpreadsheet("defs/egd.xlsx", p.Dir, 1, cb))).Message);

                var show = false;
                Fails("1 Error(s) exists", cb => Assert.False(cds.ValidateIoSpreadsheet(log, Path.Combine(p.Dir, "bad.xlsx"), out show, out _, cb)));
                Assert.True(show);
                Fails("Model number 0 is not 1 or more", cb => Assert.False(cds.ValidateEgdMSpreadsheet("defs/egd.xlsx", p.Dir, 0, cb)));
            }
        }

        [Fact]
        public void BreakPoints_ReadBackKeepTheirCompareValue_AHitKeepsTheType()
        {
            // BreakpointsViewModel.ReadBreakpointsFromConfig on a breakpoint stored with the text False
            var b = new BreakPointVar(new ControlVar { VarName = "PUMP_ON", VarType = "B" });
            b.SetCompareValueFromInput("False");
            Assert.Equal("False", b.VarCompareValue);
            // BreakpointsViewModel marks the breakpoint that was hit
            var a = new BreakPointVar(new ControlVar { VarName = "LEVEL", VarType = "A" });
            a.IsHit = true;
            Assert.True(a.IsAnalog);
        }

        [Fact]
        public void EgdPorts_MissingSettingIsReported_AGroupTakesOnlyItsOwnPorts()
        {
            // PortSetCfgViewModel.ParseCfgSettings on an EGD node's port settings
            NodeSetting S(string name, string value) => new NodeSetting(1, 1, 1, name) { Value = value };
            var egd = new PortSetting("_default", "EGD", "", 0, EnPortType.PORT_EGD, 1);
            Assert.NotNull(egd.LoadSettings(0, new[] { S("egdconsname001", "Net1 (Port 1)") }));

            var sets = new[] { ("001", "Net1 (Port 1)"), ("002", "Net1 (Port 2)"), ("003", "MyNet1 (Port 3)") }
                .SelectMany(x => new[] { S("egdconsname" + x.Item1, x.Item2), S("egdconswhichipnum" + x.Item1, "1") }).ToArray();
            Assert.Null(egd.LoadSettings(0, sets));
            Assert.Equal(new[] { "MyNet1 (Port 3)", "Net1" }, egd.ListSettings.Select(x => x.PortSetName));
            Assert.Equal(2, egd.ListSettings[1].ListSettings.Count);
        }

        [Fact]
        public void ModbusPorts_AGroupTakesOnlyThePortsOfItsRange()
        {
            // PortSetCfgViewModel.ParseCfgSettings loads the slaves (0-999) apart from the masters (1000-1999)
            string[] fields = { "portname", "port", "stopbits", "parity", "medium", "mode", "baud", "databits", "slaveadd",
                "udpport", "scanrate", "ipaddress", "enabled", "dflt_code", "hasnondefaultcodes", "whichipnum" };
            var sets = new[] { (1, "Net1 (Port 1)"), (2, "Net1 (Port 2)"), (3, "Other (Port 3)"), (1001, "Net1 (Port 9)") }
                .SelectMany(x => fields.Select(f => new NodeSetting(1, 1, 1, f + x.Item1.ToString("D4")) { Value = f == "portname" ? x.Item2 : "1" })).ToArray();
            var slaves = new PortSetting("_default", "Modbus", "", 0, EnPortType.PORT_MODBUS, 1);
            Assert.Null(slaves.LoadSettings(0, sets));
            Assert.Equal(new[] { "Net1", "Other" }, slaves.ListSettings.Select(x => x.PortSetName));
            Assert.Equal(2, slaves.ListSettings[0].ListSettings.Count);
        }

        [Fact]
        public void SetRunSpeed_ToolbarChoice_ReachesTheEngineOnlyWithAProject()
        {
            // ToolBarRunCommandsViewModel.SelectedRunSpeed sets MainViewModel.RunSpeedEnumValue, which calls this
            Fails("Cannot update Run Speed setting. No Project is Loaded", cb => new ConfigDataService().SetRunSpeed(CESpeed.CES_4X, cb));
            using (var p = new TestProject().Node("GAP1", GapType, Gap))
            {
                Ok(cb => Open(p).SetRunSpeed(CESpeed.CES_4X, cb));
                Assert.Equal((uint)CESpeed.CES_4X, NativeMethodAccessors.GetRunSpeedEnum());
            }
        }
    }
}
