// System Assemblies
using System;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;

// GAP Assemblies
using GAPAPI;

// Start-GAPClient -Name [project.gap4|template.gap4template] -ExePath [Directory of program GAP4.exe] -TemplatePath [Directory of templates]


namespace GAPPowerShell
{
    /// <summary>
    /// A PowerShell cmdlet that returns one connected APIClient per named project or template file,
    /// either attached to an already running GAP process that has that project open or from a newly
    /// launched GAP4 process. ProcessRecord first applies any ExePath and TemplatePath overrides to
    /// the two path fields, then passes each name to StartGAPClient. StartGAPClient resolves the
    /// name to a full path and tries ConnectExistingGAP for projects only, falling back to
    /// LaunchNewGAP. A failing name produces an error record plus a null output, so later names are
    /// still processed.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Start, "GAPClient")]
    public class StartGAPCmdLet : PSCmdlet
    {
        /// <summary>
        /// Defaults used when ExePath is not bound; ProcessRecord overwrites them, and being
        /// fields, an override stays in effect for later records in the same pipeline.
        /// </summary>
        private string GAP_PROGRAM_PATH = @"C:\GAP\VisualCSharp.NET\GAPShim\bin\GAP4.exe";
        private string TEMPLATE_PATH = @"C:\GAP\VisualCSharp.NET\SetupMsiPackage\Templates";

        /// <summary>
        /// Arrays because of the parameter types, but only element 0 of ExePath and TemplatePath is
        /// ever read.
        /// </summary>
        private string[] _fileNames;
        private string[] _exePath;
        private string[] _templatePath;

        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public string[] Name
        {
            set { _fileNames = value; }
            get { return _fileNames; }
        }

        [Parameter(Position = 1, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public string[] ExePath
        {
            set { _exePath = value; }
            get { return _exePath; }
        }

        [Parameter(Position = 2, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public string[] TemplatePath
        {
            set { _templatePath = value; }
            get { return _templatePath; }
        }

        protected override void ProcessRecord()
        {
            // TemplatePath is ignored unless ExePath is also given. With ExePath D:\X and no
            // TemplatePath, the program becomes D:\X\GAP4.exe and templates are looked up in D:\X.
            if (_exePath != null && _exePath.Length > 0)
            {
                GAP_PROGRAM_PATH = System.IO.Path.Combine(_exePath[0], "GAP4.exe");
                if (_templatePath != null && _templatePath.Length > 0)
                    TEMPLATE_PATH = _templatePath[0];
                else
                    TEMPLATE_PATH = _exePath[0];
            }

            // Thrown directly rather than through WriteError, so no name stops the cmdlet instead
            // of yielding a per-record error.
            if (_fileNames == null || _fileNames.Length == 0)
                throw new System.Exception("No project, module or template specified");

            foreach (var fileName in _fileNames)
            {
                try { WriteObject(StartGAPClient(fileName)); }
                catch (System.Exception exception)
                {
                    WriteError(new ErrorRecord(exception, "Start-GAP", ErrorCategory.NotSpecified, fileName));
                    // Keeps one output object per input name even on failure.
                    WriteObject(null);
                }
            }
        }


        #region Implementation
        /// <summary>
        /// Prefers the x86 Program Files folder whenever that directory exists.
        /// </summary>
        private string ProgramFilesPath { get { return System.IO.Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86)) ? System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86) : System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles); } }
        private string GAP_3_0_PROGRAM_PATH { get { return System.IO.Path.Combine(ProgramFilesPath, "Obtanix", "GAP3", "GAP.exe"); } }

        private APIClient ConnectExistingGAP(string projectFileName, string exeRootname = "GAP4")
        {
            // "GAP4" maps to the configurable program path; any other root name maps to the fixed
            // GAP3 location.
            string exeFileName = (exeRootname == "GAP4") ? GAP_PROGRAM_PATH : GAP_3_0_PROGRAM_PATH;
            Process[] availableProcesses = System.Diagnostics.Process.GetProcessesByName(exeRootname);
            foreach (var process in availableProcesses)
            {
                // Any exception for a process, such as reading its main module or calling the API,
                // just skips that process.
                try
                {
                    if (!exeFileName.Equals(process.MainModule.FileName, StringComparison.InvariantCultureIgnoreCase))
                        continue;
                    var client = new APIClient(process);
                    StringResult result = client.GetProjectFileName();
                    // Matches only when the API call succeeds and reports the same full project
                    // path, ignoring case.
                    if (result.Result.ResultCode == ResultCode.Success && projectFileName.Equals(result.Value, StringComparison.InvariantCultureIgnoreCase))
                        return client;
                }
                catch { }
            }
            return null;
        }
        private APIClient LaunchNewGAP(string fileName)
        {

            Process process = new Process();
            process.StartInfo.FileName = GAP_PROGRAM_PATH;
            // Quoted so paths containing spaces reach GAP as one argument.
            process.StartInfo.Arguments = "\"" + fileName + "\"";
            if (Environment.OSVersion.Version.Major >= 6)
                process.StartInfo.UseShellExecute = true;
            if (!process.Start())
                throw new System.Exception("Process start failed '" + process.StartInfo.FileName + " " + process.StartInfo.Arguments + "'");

            var api = new APIClient(process);
            // Polls every 100 ms; the loop ends only when the API answers or the process exits,
            // with no time limit.
            while (!api.TryPing())
            {
                System.Threading.Thread.Sleep(100);
                if (process.HasExited)
                    throw new System.Exception("Process has exited '" + process.StartInfo.FileName + " " + process.StartInfo.Arguments + "'");
            }
            return api;
        }
        private APIClient StartGAPClient(string fileName)
        {
            // Templates are resolved against TEMPLATE_PATH and never reuse a running process.
            if (API.IsTemplateFileName(fileName))
            {
                string templateFileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(TEMPLATE_PATH, fileName));
                if (!System.IO.File.Exists(templateFileName))
                {
                    string errorMessage = "Template '" + templateFileName + "' not found";
                    throw new System.Exception(errorMessage);
                }
                fileName = templateFileName;
            }
            else if (API.IsProjectFileName(fileName))
            {
                // Relative names are resolved against the PowerShell session's current location;
                // an absolute name passes through Path.Combine unchanged.
                fileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(SessionState.Path.CurrentFileSystemLocation.Path, fileName));
                if (!System.IO.File.Exists(fileName))
                    throw new System.Exception("Project '" + fileName + "' not found");

                // Tries a running GAP4 first, then a running GAP3 process named "GAP".
                var api = ConnectExistingGAP(fileName);
                if (api == null)
                    api = ConnectExistingGAP(fileName, "GAP");
                if (api != null)
                    return api;
            }
            else
                throw new System.Exception("Filename '" + fileName + "' is not recognized as a project- or template file");
            // Reached for every template and for projects that no running process has open.
            return LaunchNewGAP(fileName);
        }
        #endregion
    }
}
