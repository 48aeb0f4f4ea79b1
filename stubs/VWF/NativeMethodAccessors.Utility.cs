// Stands in for the native engine wrapper vwfLib/VWF: the calls that the native layer only forwarded
// to this product's own zenvoLin.Utility code (builders, spreadsheet tools, GAP link, archives).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using zenvoLin.Utility;
using zenvoLin.Utility.Builder;
using zenvoLin.Utility.GapApi;
using zenvoLin.Utility.Spreadsheet;

namespace VWF
{
    public static partial class NativeMethodAccessors
    {
        public static bool GapBlockBuilder(string csvFile, string gapFile, bool buildSimBlocks, bool createChassis, out string errorMessage) =>
            BlockBuilder.GapBlockBuilder(csvFile, gapFile, buildSimBlocks, createChassis, out errorMessage);

        public static bool RunSpreadsheetTool(string tabLocation, string gapFile, string templateSpreadsheet, string newSpreadsheet,
            bool useDesc, bool useUnits, bool useGroup, bool useUsage, bool useChannelNumber, bool matchDesc, bool matchBlockName,
            bool matchCatName, bool matchGroup, bool matchUnits, bool matchUsage, bool copyFormatting, ref uint numMissing, out string errorMessage) =>
            SpreadsheetUtility.RunSpreadsheetUtility(gapFile, tabLocation, templateSpreadsheet, newSpreadsheet, useDesc, useUnits, useGroup,
                useUsage, useChannelNumber, matchDesc, matchBlockName, matchCatName, matchGroup, matchUnits, matchUsage, copyFormatting,
                ref numMissing, out errorMessage);

        public static bool BuildGapToGap(Collection<string> tabFolders, Collection<string> gapFiles, bool isUpdate, string gapModelName,
            string cdrName, bool noDefaults, string spreadsheetName, string interfaceFile, bool useDescription, bool useUnits, bool useGroup,
            bool useUsage, bool useChannelNumber, bool useCForTempUnits, out string errorMessage, out string warningMessage)
        {
            warningMessage = string.Empty;
            return new GapToGapBuilder().BuildGapToGap(tabFolders.ToList(), gapFiles.ToList(), isUpdate, gapModelName, cdrName, noDefaults,
                spreadsheetName, interfaceFile, useDescription, useUnits, useGroup, useUsage, useChannelNumber, useCForTempUnits,
                out errorMessage, ref warningMessage);
        }

        public static string GetSpreadsheetInterfaceFile(string spreadsheet, out string errorMessage)
        {
            errorMessage = string.Empty;
            return SpreadsheetTools.GetInterfaceFile(spreadsheet, ref errorMessage);
        }

        public static bool ValidateIoSpreadsheet(string outputFile, string spreadsheet, out string errorMessage, ref bool showLogFileMessage, ref bool isWarning)
        {
            errorMessage = string.Empty;
            var interfaceFile = string.Empty;
            return SpreadsheetTools.ValidateAllIoSpreadsheets(outputFile, new List<string> { spreadsheet }, ref errorMessage,
                ref showLogFileMessage, ref interfaceFile, ref isWarning);
        }

        /// <summary>
        /// The I/O spreadsheets of every node of the project (node setting io_xls), validated together.
        /// </summary>
        public static bool ValidateSpreadsheets(string outputFile, out string errorMessage, ref bool showLogFileMessage, ref bool isWarning)
        {
            errorMessage = string.Empty;
            var interfaceFile = string.Empty;
            return SpreadsheetTools.ValidateAllIoSpreadsheets(outputFile, NodeSpreadsheets(), ref errorMessage, ref showLogFileMessage,
                ref interfaceFile, ref isWarning);
        }

        /// <summary>
        /// A node's I/O spreadsheet: dynamic_io_file of its node file's startup section, beside the node file.
        /// </summary>
        private static string NodeSpreadsheet(EngineNode n)
        {
            var file = StartupSetting(n, "dynamic_io_file");
            return file.Length == 0 ? string.Empty : Path.Combine(Path.GetDirectoryName(n.CfgPath) ?? Engine.ProjectDir, file);
        }

        private static List<string> NodeSpreadsheets() => Engine.Nodes.Select(NodeSpreadsheet).Where(f => f.Length > 0).ToList();

        public static bool ValidateEgdCSpreadsheet(string ioFile, string cfgPath, out string errorMessage)
        {
            errorMessage = string.Empty;
            // ioFile is relative to cfgPath (the node file's folder)
            var interfaceFile = SpreadsheetTools.GetInterfaceFile(nVe.Utility.NetSimUtils.CombinePathClean(cfgPath, ioFile), ref errorMessage);
            return SpreadsheetTools.ValidateEgdCSpreadsheet(ioFile, cfgPath, interfaceFile, ref errorMessage);
        }

        public static bool ValidateEgdMSpreadsheet(string ioFile, string cfgPath, int modelNumber, out string errorMessage)
        {
            errorMessage = string.Empty;
            // ioFile is relative to cfgPath (the node file's folder)
            var interfaceFile = SpreadsheetTools.GetInterfaceFile(nVe.Utility.NetSimUtils.CombinePathClean(cfgPath, ioFile), ref errorMessage);
            return SpreadsheetTools.ValidateEgdMSpreadsheet(ioFile, cfgPath, interfaceFile, modelNumber, ref errorMessage);
        }

        /// <summary>
        /// The node's I/O spreadsheet reads as an xlsx workbook.
        /// </summary>
        public static bool CanlXlsxLoad(uint nid)
        {
            var n = Engine.Node(nid);
            var file = n == null ? string.Empty : NodeSpreadsheet(n);
            if (file.Length == 0) return false;
            try
            {
                XlsxReadWrite.ReadExcel(file, string.Empty, true, new DataTable());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool CanAllXlsxLoad() => Engine.Nodes.Where(n => NodeSpreadsheet(n).Length > 0).All(n => CanlXlsxLoad(n.Nid));

        public static bool OpenGap(string gapFile, out string errorMessage) => GapApiMethods.OpenGap(gapFile, out errorMessage);
        public static bool CloseGap(string gapFile, out string errorMessage) => GapApiMethods.CloseGap(gapFile, out errorMessage);
        public static bool IsGapOpen(string gapFile, out string errorMessage) => GapApiMethods.IsGapOpen(gapFile, out errorMessage);

        public static bool GoToBlockByName(string blockName, string gapName, out string errorMessage) =>
            GapApiMethods.GoToBlockByName(blockName, gapName, out errorMessage);

        public static bool GetInstalledGaps(out InstalledGaps installedGaps)
        {
            installedGaps = (InstalledGaps)GapApiMethods.GetInstalledGaps();
            return true;
        }

        /// <summary>
        /// Zips the engine's log files of the data folder.
        /// </summary>
        public static bool ArchiveLogs(string archiveName, string dataLocation, out string errorMessage)
        {
            errorMessage = string.Empty;
            var logs = Directory.Exists(dataLocation) ? Directory.GetFiles(dataLocation, "*.log").ToList() : new List<string>();
            return Archive.ArchiveLogFiles(archiveName, dataLocation, new List<string>(), logs, ref errorMessage);
        }

        /// <summary>
        /// Zips the open project: project file, node files and the parts the options select.
        /// </summary>
        public static bool CreateRuntimeArchive(string archiveName, bool ipMap, bool legacyFiles, bool snapshotFiles, bool extraModels,
            bool toolkitFiles, bool controlAssistantFiles, Collection<string> gapFiles, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (Engine.Project == null)
            {
                errorMessage = "No project is open";
                return false;
            }
            var dir = Engine.ProjectDir;
            var files = new List<string> { Path.GetFileName(Engine.ProjectFile) };
            files.AddRange(Engine.Nodes.Where(n => File.Exists(n.CfgPath)).Select(n => Relative(dir, n.CfgPath)));
            if (ipMap && CreateIpMapFile(Path.Combine(dir, "IpMap.csv"), out errorMessage)) files.Add("IpMap.csv");
            // the parts the options select, by extension: legacy scripts in the project folder only
            var all = Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories);
            void Add(bool on, IEnumerable<string> from, params string[] exts)
            {
                if (on) files.AddRange(from.Where(f => exts.Contains(Path.GetExtension(f).ToLowerInvariant()) && !f.EndsWith("__nce_boot.nsi", StringComparison.OrdinalIgnoreCase)).Select(f => Relative(dir, f)));
            }
            Add(legacyFiles, Directory.GetFiles(dir), ".ps1", ".bat");
            Add(snapshotFiles, all, ".nsi");
            Add(extraModels, all, ".exe");
            Add(toolkitFiles, all, ".wtool", ".wset", ".wbind");
            Add(controlAssistantFiles, all, ".ws", ".ts", ".wwi", ".gs");
            if (gapFiles != null) files.AddRange(gapFiles.Where(File.Exists).Select(f => Relative(dir, f)));
            return Archive.ArchiveProjectFiles(archiveName, dir, Path.GetFileName(dir), files.Distinct().ToList(), ref errorMessage);
        }

        private static string Relative(string dir, string path) =>
            path.StartsWith(dir, StringComparison.OrdinalIgnoreCase) ? path.Substring(dir.Length).TrimStart('\\', '/') : Path.GetFileName(path);
    }
}
