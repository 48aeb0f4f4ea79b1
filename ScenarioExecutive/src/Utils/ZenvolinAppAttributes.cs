using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace zenvoLin.Utils
{
    static class ZenvolinAppAttributes
    {
        public static string? Title { get; } = string.Empty;
        public static string? CompanyName { get; } = string.Empty;
        public static string? Copyright { get; } = string.Empty;
        public static string? ProductName { get; } = string.Empty;
        public static string? AssemblyVersion { get; } = string.Empty;
        public static string? FileVersion { get; } = string.Empty;
        public static bool IsBeta { get; } = false;

        public static string AppPath { get; } = string.Empty;
        public static string ProjectPath { get; } = string.Empty;
        public static string TemplatePath { get; } = string.Empty;
        public static string ProjectAlias { get; } = string.Empty;
        public static string ProjectEmpty { get; } = string.Empty;
        public static string LogConfigFile { get; } = string.Empty;
        public static string ATPath { get; } = string.Empty;
        public static string Zenvolin_IPMaintnenancePath { get; } = string.Empty;
        public static string GapToGapPath { get; } = string.Empty;
        public static string ConfigFileGapBaseName { get; } = string.Empty;
        public static string ConfigFileInSwBaseName { get; } = string.Empty;
        public static string ConfigFileOutSwBaseName { get; } = string.Empty;
        public static string ConfigFileXrefinBaseName { get; } = string.Empty;
        public static string ConfigFileXrefoutBaseName { get; } = string.Empty;
        public static string ConfigFileExtGap { get; } = string.Empty;
        public static string ConfigFileExtInSw { get; } = string.Empty;
        public static string ConfigFileExtOutSw { get; } = string.Empty;
        public static string ConfigFileExtXrefinSw { get; } = string.Empty;
        public static string ConfigFileExtXrefoutSw { get; } = string.Empty;
        public static string ConfigFileExtLog { get; } = string.Empty;
        public static string ConfigFileExtBp { get; } = string.Empty;
        public static string ConfigStrDefaultUndef { get; } = string.Empty;

        public static string NufViewBaseName { get; } = string.Empty;
        public static string DiagNosticsViewBaseName { get; } = string.Empty;
        public static string ModbusForceViewBaseName { get; } = string.Empty;
        public static string EgdModelViewBaseName { get; } = string.Empty;
        public static string EgdControlViewBaseName { get; } = string.Empty;
        public static string BreakpointsViewBaseName { get; } = string.Empty;

        public static string ModifiedFlagTabDisplay { get; } = string.Empty;
        /// <summary>
        /// -1 remains only when there is no entry assembly or setup throws before this is set;
        /// otherwise it becomes 160.
        /// </summary>
        public static int DefaultSingleStepSize { get; } = -1;

        public static string SnapICFileExt { get; } = string.Empty;

        static ZenvolinAppAttributes()
        {
            Version? version = null;
            AssemblyTitleAttribute? titleAttribute = null;
            AssemblyCompanyAttribute? companyAttribute = null;
            AssemblyCopyrightAttribute? copyrightAttribute = null;
            AssemblyProductAttribute? productAttribute = null;

            // Any exception ends setup silently: members assigned before the throw keep their
            // values, and the rest keep the initial values declared above, such as empty strings
            // and -1.
            try
            {
                Assembly? execAssembly = Assembly.GetEntryAssembly();
                // With no entry assembly, every path, name and extension stays empty, and the five
                // assembly-derived texts below become null because their attribute and version
                // locals stay null.
                if (execAssembly != null)
                {
                    // Types are compared exactly, so only these four attribute types are picked
                    // up; if one appears more than once, the last one seen wins.
                    foreach (object attr in execAssembly.GetCustomAttributes(false))
                    {
                        Type type = attr.GetType();
                        if (type == typeof(AssemblyTitleAttribute))
                            titleAttribute = (AssemblyTitleAttribute?)attr;
                        if (type == typeof(AssemblyCompanyAttribute))
                            companyAttribute = (AssemblyCompanyAttribute?)attr;
                        if (type == typeof(AssemblyCopyrightAttribute))
                            copyrightAttribute = (AssemblyCopyrightAttribute?)attr;
                        if (type == typeof(AssemblyProductAttribute))
                            productAttribute = (AssemblyProductAttribute?)attr;
                    }

                    // Reads the file version resource of the assembly containing this class, which
                    // may differ from the entry assembly used for the attributes above.
                    var appVers = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

                    FileVersion = appVers.FileVersion;
                    IsBeta = appVers.FileBuildPart != 0;

                    version = execAssembly.GetName().Version;

                    // AppPath is the folder of this assembly's file, and the three tool paths
                    // after it start out equal to that folder.
                    AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    ATPath = AppPath;
                    Zenvolin_IPMaintnenancePath = AppPath;
                    GapToGapPath = AppPath;
                    ProjectPath = "C:\\zenvoLin\\Projects";
                    // An environment variable overrides the default only when it is defined; an
                    // undefined variable returns null and the hard-coded folder stays.
                    var envpath = Environment.GetEnvironmentVariable("zenvolinProjects");
                    if (envpath != null)
                        ProjectPath = envpath;
                    TemplatePath = "C:\\zenvoLin\\Templates";
                    envpath = Environment.GetEnvironmentVariable("zenvolinTemplates");
                    if (envpath != null)
                        TemplatePath = envpath;
                    ProjectAlias = "zenvoLin Project";
                    // Gives "zenvoLin Project (not loaded)".
                    ProjectEmpty = ProjectAlias + " (not loaded)";

                    // Each configuration base name is paired with its own extension, while the log
                    // and breakpoint extensions share the same value.
                    ConfigFileGapBaseName = "Gap Vars";
                    ConfigFileExtGap = "GapCfg";
                    ConfigFileInSwBaseName = "Input Switches";
                    ConfigFileExtInSw = "InSwCfg";
                    ConfigFileOutSwBaseName = "Output Switches";
                    ConfigFileExtOutSw = "OutSwCfg";
                    ConfigFileXrefinBaseName = "XREFIN";
                    ConfigFileExtXrefinSw = "XrefinCfg";
                    ConfigFileXrefoutBaseName = "XREFOUT";
                    ConfigFileExtXrefoutSw = "XrefoutCfg";
                    ConfigFileExtLog = "CCC";
                    ConfigFileExtBp = "CCC";
                    ConfigStrDefaultUndef = ".Undefined!.";
                    // These suffixes start with a space, and the EGD control and model views share
                    // the same one.
                    NufViewBaseName = " Feedback";
                    DiagNosticsViewBaseName = " Diagnostics";
                    ModbusForceViewBaseName = " Modbus Force";
                    EgdControlViewBaseName = " View";
                    EgdModelViewBaseName = " View";
                    BreakpointsViewBaseName = " Breakpoints";
                    ModifiedFlagTabDisplay = "* ";
                    DefaultSingleStepSize = 160;
                    // Matches the *.nsi pattern DlgRestoreSSViewModel uses to list snapshot files.
                    SnapICFileExt = "nsi";
                }

                // Runs whether or not an entry assembly was found; a missing attribute or version
                // leaves the property null rather than empty.
                Title = titleAttribute?.Title;
                CompanyName = companyAttribute?.Company;
                Copyright = copyrightAttribute?.Copyright;
                ProductName = productAttribute?.Product;
                AssemblyVersion = version?.ToString();
            }
            catch
            {
            }
        }
    }
}
