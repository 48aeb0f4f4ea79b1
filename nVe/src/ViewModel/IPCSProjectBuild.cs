using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using nVe.DataServices;
using nVe.Utils;
using VWF;
using zenvoLin.Utility.Builder;
using zenvoLin.Utility.Spreadsheet;

[assembly: InternalsVisibleTo("nVe.Tests")]

namespace nVe.ViewModel
{
    /// <summary>
    /// The IPCS project builder. The definition workbook's first sheet holds a header row, then one
    /// row per node: node name, template. A template is a sub-folder of the templates folder holding
    /// the node's tmp_itab.txt and tmp_otab.txt. The project is named after the workbook and built in
    /// its folder; each node gets a sub-folder named after it, and is a user control node whose I/O
    /// spreadsheet is the workbook that BuildIPCSProjectfiles writes for it.
    /// </summary>
    public class IPCSProjectBuild
    {
        public void BuildIPCSProject(string definitionFile, string templatesFolder, bool openProject, bool runProject)
        {
            // Creating the project makes it the engine's current one, so an open project is closed
            // first, as when a project is created from a GAP dll.
            if (MainViewModel.IsProjectOpen() && !ViewModelLocator.Main.ClearCurrentProject(false))
                return;

            NveException error = BuildProject(definitionFile, templatesFolder, out string projectFile);
            if (error != null)
            {
                NveException.HandleCfgDataException(error, true);
                return;
            }

            if (openProject || runProject)
                OpenProject(projectFile, runProject);
        }

        /// <summary>
        /// The main view model's own open path, which runs the project when App.ProjectRunOnOpen is
        /// set.
        /// </summary>
        private static void OpenProject(string projectFile, bool runProject)
        {
            App.ProjectRunOnOpen = runProject;
            MainViewModel main = ViewModelLocator.Main;
            if (main.OpenProjectCommand.CanExecute(projectFile))
                main.OpenProjectCommand.Execute(projectFile);
        }

        /// <summary>
        /// Writes the node workbooks, the interface workbook and the project and node files, and
        /// leaves the project closed. Returns the first error, or null.
        /// </summary>
        internal static NveException BuildProject(string definitionFile, string templatesFolder, out string projectFile)
        {
            string projectFolder = Path.GetDirectoryName(Path.GetFullPath(definitionFile));
            string projectName = Path.GetFileNameWithoutExtension(definitionFile);
            projectFile = Path.Combine(projectFolder, projectName + "." + NetsimDataConst.NVEPRJEXT);

            var nodeNames = new List<string>();
            var tabFolders = new List<string>();
            var nodeFolders = new List<string>();
            try
            {
                using (DataTable dt = new DataTable())
                {
                    XlsxReadWrite.ReadExcel(definitionFile, string.Empty, true, dt, 2);
                    foreach (DataRow row in dt.Rows)
                    {
                        string nodeName = row[0].ToString().Trim();
                        if (nodeName.Length == 0)
                            continue;
                        string tabFolder = Path.Combine(templatesFolder, row[1].ToString().Trim());
                        if (!Directory.Exists(tabFolder))
                            return new NveException($"Template folder {tabFolder} of node {nodeName} does not exist");
                        nodeNames.Add(nodeName);
                        tabFolders.Add(tabFolder);
                        nodeFolders.Add(Directory.CreateDirectory(Path.Combine(projectFolder, nodeName)).FullName);
                    }
                }
            }
            catch (Exception e)
            {
                return new NveException($"Couldn't read {definitionFile}: {e.Message}");
            }

            if (!BuildIPCSProjectFiles.BuildIPCSProjectfiles(tabFolders, nodeFolders, nodeNames, projectFolder, out string errorMessage))
                return new NveException(errorMessage);

            NveException error = null;
            var cds = new ConfigDataService();
            // A project built before is replaced, as the builder replaces its workbooks.
            if (File.Exists(projectFile))
                cds.DeleteProject(projectFile, e => error = e);
            if (error == null)
                cds.CreateProject(new ProjectItem(projectName, projectFolder, string.Empty) { FilePath = projectFile }, ref error);
            if (error != null)
                return error;

            for (int i = 0; i < nodeNames.Count && error == null; i++)
            {
                var node = new UserControlNode(cds, nodeNames[i], string.Empty)
                {
                    XCfg = Path.Combine(nodeFolders[i], nodeNames[i] + "." + NetsimDataConst.NVENODEEXT)
                };
                // The node workbook sits beside the node file.
                node.SetNodeIOXls(nodeNames[i] + ".xlsx");
                cds.CreateProjectNode(node, (item, e) => error = e);
            }
            cds.CloseProject(e => error = error ?? e);
            return error;
        }
    }
}
