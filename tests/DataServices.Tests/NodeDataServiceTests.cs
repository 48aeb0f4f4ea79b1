using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using nVe.DataServices;
using OfficeOpenXml;
using VWF;
using VWF.VWF_Common;
using Xunit;
using static DataServices.Tests.Jobs;

namespace DataServices.Tests
{
    /// <summary>
    /// NodeDataService's jobs as the nVe view models call them, on projects in the engine's format
    /// run by the engine stand-in.
    /// </summary>
    public class NodeDataServiceTests
    {
        const string GapNodeFile = "[startup]\ncontrol_dll=gap1.dll\ndynamic_io_file=IO_GAP1.xlsx\n" +
            "[GapVars]\nFLOW=1.5,REAL,*\nLEVEL=2,REAL\n" +
            "[InSw]\nPUMP1 - RUN=0,BOOL\nPUMP1 - STOP=0,BOOL\nVALVE - OPEN=1,BOOL\n[OutSw]\nALARM - AO_DEFAULT=0,BOOL\n" +
            "[XrefIn]\nXIN=3\n[XrefOut]\nXOUT=4\n" +
            "[Diagnostics]\nnum_mr_r=4\nnum_mr_i=2\nnum_mr_b=2\nmodbus0_analogs=12\nmodbus0_analogs_offset=100\nmodbus0_booleans=8\nmodbus0_booleans_offset=200\n";

        /// <summary>
        /// A project of a GAP node (node 1) and an Obtanix model node (node 2), opened in the engine.
        /// </summary>
        static TestProject Open()
        {
            var p = new TestProject().Node("GAP1", EvwNodeType.VWF_GAP_NODE, GapNodeFile)
                .Node("Model1", EvwNodeType.VWF_OBTANIXMODEL_NODE, "[startup]\nmodel=model1.exe\n");
            string name = "", description = "";
            Assert.True(NativeMethodAccessors.OpenProject(p.File, ref name, ref description));
            return p;
        }

        static NodeDataService Service()
        {
            var nds = new NodeDataService();
            nds.InitNodeDataService(Assert.Null);
            return nds;
        }

        static NodeItem Gap => new NodeItem((IConfigDataService)null) { NodeID = 1, NodeName = "GAP1", NodeType = EvwNodeType.VWF_GAP_NODE };

        [Fact]
        public void Nodes_StartDllRestartUnloadShutdown_AreReportedToTheRegisteredCallbacks()
        {
            using (Open())
            {
                var nds = Service();
                var seen = new List<string>();
                nds.RegisterNodeConnectedCallback(n => seen.Add("connected " + n));
                nds.RegisterNodeHeartbeatCallback(n => seen.Add("heartbeat " + n + " dll " + nds.GetDllLoadStatus(n)));
                nds.RegisterCeReloadCompleteCallback((n, m) => seen.Add("reloaded " + n));
                nds.RegisterCeUnloadCompleteCallback((n, m) => seen.Add("unloaded " + n));
                nds.RegisterNodeClosingCallback((n, i, m) => seen.Add("closing " + n));
                nds.RegisterNodeShutdownCallback(n => seen.Add("shutdown " + n));
                nds.RegisterLoadCompleteCallback((n, i, m) => seen.Add("loaded " + i));
                nds.RegisterPrjClosingCallback((n, i, m) => seen.Add("project closing " + m));
                nds.RegisterPrjClosedCallback((n, i, m) => seen.Add("project closed " + m));
                var gap = Gap;

                Fails("Start node request failed : node is null", cb => nds.StartNode(null, cb));
                Ok(cb => nds.StartNode(gap, cb));
                Assert.Equal(new[] { 1, 0 }, new[] { nds.GetDllLoadStatus(1), nds.GetDllLoadStatus(2) });
                Ok(cb => nds.UnloadDll(1, cb));
                Ok(cb => nds.ReloadDll(1, cb));
                Fails("Unload dll request failed", cb => nds.UnloadDll(2, cb));
                Ok(cb => nds.RestartNode(gap, cb));
                Ok(cb => nds.UnloadModel(gap, cb));
                Assert.Equal(0, nds.GetDllLoadStatus(1));
                Fails("Unload model request failed for Node: GAP1 node ID: 1", cb => nds.UnloadModel(gap, cb));
                Ok(cb => nds.StartNode(gap, cb));
                Ok(cb => nds.ShutdownNode(gap, cb));
                Fails("Failed to restart GAP1 node ID: 1", cb => nds.RestartNode(gap, cb));
                Ok(nds.StartAllNodes);
                NativeMethodAccessors.CloseProject("Demo");

                Assert.Equal(new[]
                {
                    "connected 1", "heartbeat 1 dll 0", "heartbeat 1 dll 1", "reloaded 1", "unloaded 1", "connected 1", "closing 1", "shutdown 1",
                    "connected 1", "connected 2", "loaded 0", "closing 1", "shutdown 1", "closing 2", "shutdown 2", "project closing Demo", "project closed Demo"
                }, seen);
            }
        }

        [Fact]
        public void SaveEE_WritesTheTunables_DeleteEE_RemovesThem()
        {
            using (var p = Open())
            {
                var nds = Service();
                var ee = Path.Combine(p.Dir, "GAP1.ee");
                Assert.True(nds.SetGapValueByIndex(1, 0, "7"));
                Ok(cb => nds.SaveEE(1, cb));
                Assert.Equal(new[] { "FLOW=7" }, File.ReadAllLines(ee));
                Ok(cb => nds.DeleteEE(1, cb));
                Assert.False(File.Exists(ee));
                Fails("Delete EE request failed", cb => nds.DeleteEE(1, cb));
            }
        }

        [Fact]
        public void Snapshots_SaveRestoreQuickBtfDelete_KeepValuesAndModelTime()
        {
            using (var p = Open())
            {
                var nds = Service();
                Fails("Could not save Snapshot snap1", cb => nds.SaveSnapIC("snap1", false, cb));
                Ok(nds.StartAllNodes);
                Ok(nds.PauseAllNodes);
                var time = nds.GetServerTime();
                Assert.True(nds.SetGapValueByIndex(1, 0, "5"));
                Ok(cb => nds.SaveSnapIC("snap1", false, cb));
                Ok(cb => nds.SaveSnapIC("ic0", true, cb));
                Assert.True(nds.SetGapValueByIndex(1, 0, "9"));
                Ok(cb => nds.SingleStep(500, cb));

                // MainViewModel.RestoreSnap adds "." + NveAppAttributes.SnapICFileExt ("nsi")
                Ok(cb => nds.RestoreSnap("snap1.nsi", true, -1, cb));
                Assert.Equal("5", nds.GetGapValueByIndex(1, 0));
                Assert.Equal(time, nds.GetServerTime(), 6);
                Ok(cb => nds.RestoreSnap("ic0.nsi", false, -1, cb));
                Assert.Equal(0, nds.GetServerTime(), 6);

                Ok(nds.SnapQuick);
                Ok(cb => nds.SnapBTF(true, cb));
                var snaps = Path.Combine(p.Dir, "Snapshots");
                Assert.Equal(new[] { "BackToTheFuture.nsi", "QuickSnap.nsi", "ic0.nsi", "snap1.nsi" },
                    Directory.GetFiles(snaps).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
                Ok(nds.DeleteAllSnaps);
                Assert.Empty(Directory.GetFiles(snaps));

                Fails("Must specify a file", cb => nds.SaveSnapIC("", false, cb));
                Fails("Must specify a file", cb => nds.RestoreSnap(null, true, -1, cb));
                Fails("Could not Restore Snapshot snap1.nsi", cb => nds.RestoreSnap("snap1.nsi", true, -1, cb));
            }
        }

        [Fact]
        public void LoadTc_SetsTheTunables()
        {
            using (var p = Open())
            {
                var nds = Service();
                Ok(cb => nds.LoadTc(1, p.Write("tune.tc", "FLOW=3.25\n"), cb));
                Assert.Equal("3.25", nds.GetGapValueByIndex(1, 0));
                Fails("Must specify a TC file", cb => nds.LoadTc(1, "", cb));
                var missing = Path.Combine(p.Dir, "missing.tc");
                Fails("Could not Read Tunable File " + missing, cb => nds.LoadTc(1, missing, cb));
            }
        }

        [Fact]
        public void LoadDIO_OfTheIoSpreadsheet_LoadsTheSwitchesAndReportsIt_CanXlsxLoad_ChecksTheSpreadsheet()
        {
            using (var p = Open())
            {
                var nds = Service();
                Assert.False(nds.CanXlsxLoad(1));
                var xlsx = Path.Combine(p.Dir, "IO_GAP1.xlsx");
                using (var pck = new ExcelPackage())
                {
                    var header = new[] { "Index", "GAP Block Name", "Description", "Model Variable", "Rules" };
                    foreach (var sheet in new[] { ("Gap Inputs", new[] { "1", "PUMP.RUN", "Pump run", "PUMP_RUN", "DIRECT" }), ("Gap Outputs", new[] { "1", "VALVE.CMD", "Valve", "VALVE_CMD", "AO_DEFAULT" }) })
                    {
                        var ws = pck.Workbook.Worksheets.Add(sheet.Item1);
                        for (var c = 0; c < header.Length; c++)
                        {
                            ws.Cells[1, c + 1].Value = header[c];
                            ws.Cells[2, c + 1].Value = sheet.Item2[c];
                        }
                    }
                    pck.SaveAs(new FileInfo(xlsx));
                }
                Assert.True(nds.CanXlsxLoad(1));
                Assert.False(nds.CanXlsxLoad(2));

                var loaded = new List<uint>();
                nds.RegisterDynIOLoadCompleteCallback((n, m) => loaded.Add(n));
                Ok(cb => nds.LoadDIO(1, xlsx, cb));
                Assert.Equal(new[] { 1u }, loaded);
                Assert.Equal("Pump run - DIRECT PUMP.RUN", string.Join("|", Got<Collection<IOVar>>(cb => nds.GetIOVarsList(Gap, true, EnControlVar.SWIN, cb)).Value.Select(v => v.VarName + " " + v.Extra)));
                Assert.Equal("Valve", Got<Collection<IOVar>>(cb => nds.GetIOVarsList(Gap, true, EnControlVar.SWOUT, cb)).Value.Single().Description);

                Fails("Must specify an IO file", cb => nds.LoadDIO(1, null, cb));
                var missing = Path.Combine(p.Dir, "missing.xlsx");
                Fails("Could not Read DIO File " + missing, cb => nds.LoadDIO(1, missing, cb));
            }
        }

        [Fact]
        public void GapVars_ListedAndTunedByIndex()
        {
            using (Open())
            {
                var nds = Service();
                Collection<GapVar> vars = null;
                nds.GetGapVarsList(Gap, false, (list, e) =>
                {
                    Assert.Null(e);
                    vars = list;
                });
                Assert.Equal("FLOW 1.5 True 0|LEVEL 2 False 1", string.Join("|", vars.Select(v => $"{v.VarName} {v.VarValue} {v.IsTunable} {v.Index}")));

                Assert.True(nds.SetGapValueByIndex(1, 0, "2.5"));
                Assert.Equal("2.5", nds.GetGapValueByIndex(1, 0));
                Assert.False(nds.SetGapValueByIndex(1, 1, "3"));
                Assert.Equal("2", nds.GetGapValueByIndex(1, 1));
                var none = Got<Collection<GapVar>>(cb => nds.GetGapVarsList(null, false, cb));
                Assert.Empty(none.Value);
                Assert.Equal("Get GAP variables request failed : node is null", none.Error.Message);
            }
        }

        [Fact]
        public void IoVars_SetFreezeAndClear_AreReadBack()
        {
            using (Open())
            {
                var nds = Service();
                var gap = Gap;
                var lists = new Dictionary<EnControlVar, Collection<IOVar>>();
                foreach (var kind in new[] { EnControlVar.SWIN, EnControlVar.SWOUT, EnControlVar.XREFIN, EnControlVar.XREFOUT })
                    nds.GetIOVarsList(gap, false, kind, (list, e) =>
                    {
                        Assert.Null(e);
                        lists[kind] = list;
                    });
                Assert.Equal("PUMP1 - RUN True|PUMP1 - STOP False|VALVE - OPEN True", string.Join("|", lists[EnControlVar.SWIN].Select(v => v.VarName + " " + v.IsPrimary)));
                Assert.Equal("ALARM", lists[EnControlVar.SWOUT].Single().Description);

                foreach (var v in lists.Values.Select(l => l[0]))
                {
                    v.VarValue = "8";
                    v.Override = 1;
                }
                Assert.True(nds.SetGapInSw(lists[EnControlVar.SWIN][0]));
                Assert.True(nds.SetGapOutSw(lists[EnControlVar.SWOUT][0]));
                Assert.True(nds.SetGapXrefIn(lists[EnControlVar.XREFIN][0]));
                Assert.True(nds.SetGapXrefOut(lists[EnControlVar.XREFOUT][0]));
                var read = new List<string>();
                void Read(Func<int, (string, int)> get, int index)
                {
                    var r = get(index);
                    read.Add(r.Item1 + "/" + r.Item2);
                }
                void ReadAll()
                {
                    read.Clear();
                    Read(i => (nds.GetGapInSw(1, i, out var o), o), 0);
                    Read(i => (nds.GetGapInSw(1, i, out var o), o), 2);
                    Read(i => (nds.GetGapOutSw(1, i, out var o), o), 0);
                    Read(i => (nds.GetGapXrefIn(1, i, out var o), o), 0);
                    Read(i => (nds.GetGapXrefOut(1, i, out var o), o), 0);
                }
                ReadAll();
                Assert.Equal(new[] { "8/1", "1/0", "8/1", "8/1", "8/1" }, read);

                // IOVarsViewModel names the switch kinds INSW, OUTSW, XREFINSW, XREFOUTSW; the main view all of them, on all nodes
                Assert.True(nds.FreezeAllIoSwitches(1, "INSW"));
                Assert.True(nds.ClearAllIoSwitches(1, "XREFOUTSW"));
                ReadAll();
                Assert.Equal(new[] { "8/1", "1/1", "8/1", "8/1", "8/0" }, read);
                Assert.True(nds.ClearAllIoSwitches(0u, "ALL"));
                ReadAll();
                Assert.Equal(new[] { "8/0", "1/0", "8/0", "8/0", "8/0" }, read);
                Assert.False(nds.FreezeAllIoSwitches(1, "INVALID"));
                Assert.Throws<ArgumentNullException>(() => nds.SetGapInSw(null));
            }
        }

        [Fact]
        public void Egd_DefinitionInfoValuesAndStatus()
        {
            using (var p = new TestProject().Node("Egd1", EvwNodeType.VWF_MOKU_EGD_MODEL_NODE, "[startup]\negd_definition=egd.xlsx\n" +
                "[EGD]\nport=18246\nmulticast_ttl=2\nconsumer_timeout_ms=500\n[Producers]\nP_FLOW=1.5,REAL\nP_RUN=1,BOOL\n[Consumers]\nC_SPEED=30,REAL\n"))
            {
                string name = "", description = "";
                Assert.True(NativeMethodAccessors.OpenProject(p.File, ref name, ref description));
                var nds = Service();
                Assert.False(nds.ReadEgdDefinition(1));
                p.Write("egd.xlsx", "definition");
                Assert.True(nds.ReadEgdDefinition(1));

                var info = "not called";
                nds.GetEgdModelInfo(1, false, (producers, consumers, model, port, ttl, pid, timeout, setting, alt, e) => info = e?.Message ??
                    string.Join("|", producers.Concat(consumers).Select(v => $"{v.Description} {v.VarType} {v.Index}")) + $" {model} {port} {ttl} {timeout}");
                Assert.Equal("P_FLOW REAL 1|P_RUN BOOL 2|C_SPEED REAL 1 Egd1 18246 2 500", info);
                // EgdModelViewModel reads value Index - 1
                Assert.Equal("1", nds.GetEgdProducerValue(1, 1));
                Assert.Equal("30", nds.GetEgdConsumerValue(1, 0));
                nds.GetEgdControlInfo(1, (model, port, ttl, pid, alt, e) => info = $"{model} {port} {ttl}");
                Assert.Equal("Egd1 18246 2", info);
                nds.GetEgdStatus(1, (file, boxes, ip, received, time, errors, counter, e) => info = e?.Message ?? file + " " + boxes);
                Assert.Equal("egd.xlsx True", info);
                nds.GetEgdStatus(9, (file, boxes, ip, received, time, errors, counter, e) => info = e?.Message);
                Assert.Equal("Failed to get the EGD status data", info);
            }
        }

        [Fact]
        public void DataLog_OfTheEnabledPointsAtTheRate_ConvertedAndDeleted()
        {
            using (var p = Open())
            {
                var nds = Service();
                // DlgDataLoggingViewModel.SaveLogCfg: FLOW logged, LEVEL listed but off, 5 Hz, time from zero
                NativeMethodAccessors.SetNodeLogPoint(1, 1, "FLOW", "TRUE", "");
                NativeMethodAccessors.SetNodeLogPoint(1, 2, "LEVEL", "FALSE", "");
                NativeMethodAccessors.SetNodeLogPointSettings(1, "ASCII_FORMAT", true, false, false, false, 5);
                Ok(nds.StartAllNodes);
                Ok(nds.PauseAllNodes);
                // DlgDataLoggingViewModel sets the node's LogDataPath to a .tmd file
                var tmd = Path.Combine(p.Dir, "logs", "run.tmd");
                Ok(cb => nds.StartDataLog(1, tmd, cb));
                Assert.Equal(1, nds.GetDataLogState(1));
                Ok(cb => nds.SingleStep(400, cb));
                Assert.True(nds.SetGapValueByIndex(1, 0, "3"));
                Ok(cb => nds.SingleStep(400, cb));
                Ok(cb => nds.StopDataLog(1, cb));
                Assert.Equal(0, nds.GetDataLogState(1));
                Fails("Stop Data Log request failed", cb => nds.StopDataLog(1, cb));
                Fails("Start Data Log request failed", cb => nds.StartDataLog(9, tmd, cb));

                Ok(cb => nds.ConvertTmdToOtd(tmd, cb));
                var otd = Path.ChangeExtension(tmd, "otd");
                Ok(cb => nds.ConvertOtdToCsv(otd, cb));
                Assert.Equal(new[] { "time,0.000", "FLOW,1.5", "time,0.200", "FLOW,1.5", "time,0.400", "FLOW,1.5", "time,0.600", "FLOW,3", "time,0.800", "FLOW,3" },
                    File.ReadAllLines(Path.ChangeExtension(tmd, "csv")));
                Fails("Data Log Conversion request failed", cb => nds.ConvertTmdToOtd(Path.Combine(p.Dir, "missing.tmd"), cb));

                // continuous logs go to the node's data log folder
                var log = Path.Combine(p.Dir, "DataLogs", "GAP1", "cont.log");
                foreach (var delete in new Func<bool>[] { () => nds.DeleteDlogs(1), () => Run(nds.DeleteAllDlogsCommand) == null })
                {
                    Ok(cb => nds.StartDataLog(1, "cont", cb));
                    Ok(cb => nds.StopDataLog(1, cb));
                    Assert.True(File.Exists(log));
                    Assert.True(delete());
                    Assert.False(File.Exists(log));
                }
                Assert.False(nds.DeleteDlogs(9));
            }
        }
    }
}
