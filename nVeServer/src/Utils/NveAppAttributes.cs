using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace nVe.Utils
{
    /// <summary>
    /// Summary description for NveAppAttributes.
    /// </summary>
    public static class NveAppAttributes
    {
        // Application assembly attributes
        public static string Title { get; } = string.Empty;
        public static string CompanyName { get; } = string.Empty;
        public static string Copyright { get; } = string.Empty;
        public static string ProductName { get; } = string.Empty;

        // Version attributes
        public static string AssemblyVersion { get; } = string.Empty;
        public static string FileVersion { get; } = string.Empty;

        // build attributes
        public static bool IsBeta { get; } = false;

        // Application assembly path
        public static string AppPath { get; } = string.Empty;

        // Default path to user project directory
        public static string ProjectPath { get; } = string.Empty;

        // Default path to user project template directory
        public static string TemplatePath { get; } = string.Empty;

        // Title for the project work area, can shrink if not needed
        public static string ProjectAlias { get; } = string.Empty;

        // Default tex, if project is not loaded
        public static string ProjectEmpty { get; } = string.Empty;

        // Log configuration file
        public static string LogConfigFile { get; } = string.Empty;
        // Root directory for AutoTests
        public static string ATPath { get; } = string.Empty;
        // Root directory for IP maintenance
        public static string Nve_IPMaintnenancePath { get; } = string.Empty;
        // Root directory for GAP to GAP models
        public static string GapToGapPath { get; } = string.Empty;
        // Base file name of gap variables config file
        public static string ConfigFileGapBaseName { get; } = string.Empty;
        // Base file name of input switches config file
        public static string ConfigFileInSwBaseName { get; } = string.Empty;
        // Base file name of output switches config file
        public static string ConfigFileOutSwBaseName { get; } = string.Empty;
        // Base file name of XREF In config file
        public static string ConfigFileXrefinBaseName { get; } = string.Empty;
        // Base file name of XREF Out config file
        public static string ConfigFileXrefoutBaseName { get; } = string.Empty;
        // File extension for GAP configuration file
        public static string ConfigFileExtGap { get; } = string.Empty;
        // File extension for input switch configuration file
        public static string ConfigFileExtInSw { get; } = string.Empty;
        // File extension for output switch configuration file
        public static string ConfigFileExtOutSw { get; } = string.Empty;
        // File extension for XRef In switch configuration file
        public static string ConfigFileExtXrefinSw { get; } = string.Empty;
        // File extension for XRef Out switch configuration file
        public static string ConfigFileExtXrefoutSw { get; } = string.Empty;
        // File extension for log configuration file
        public static string ConfigFileExtLog { get; } = string.Empty;
        // File extension for breakpoint configuration file
        public static string ConfigFileExtBp { get; } = string.Empty;
        // Default value for an undefined config variable
        public static string ConfigStrDefaultUndef { get; } = string.Empty;
        // Base name for NUF window
        public static string NufViewBaseName { get; } = string.Empty;
        // Base name for Diagnostics window
        public static string DiagNosticsViewBaseName { get; } = string.Empty;
        // Base name for Modbus Force window
        public static string ModbusForceViewBaseName { get; } = string.Empty;
        // Base name for EGD Model window
        public static string EgdModelViewBaseName { get; } = string.Empty;
        // Base name for EGD Control window
        public static string EgdControlViewBaseName { get; } = string.Empty;
        // Base name for breakpoint window
        public static string BreakpointsViewBaseName { get; } = string.Empty;
        // Identifier to prepend to the node tab to display when its 'modified' flag has been set
        public static string ModifiedFlagTabDisplay { get; } = string.Empty;
        // Indicates use executable's (task) default single step size
        public static int DefaultSingleStepSize { get; } = -1;
        // Extension for snapshot initial condition files
        public static string SnapICFileExt { get; } = string.Empty;

        /// <summary>
        /// Runs once, on first access to any member. Any exception is swallowed: values assigned
        /// before the failure are kept, and the rest keep their initializers (empty strings, false,
        /// -1).
        /// </summary>
        static NveAppAttributes()
        {
            Version v = null;

            try
            {
                Assembly App = System.Reflection.Assembly.GetEntryAssembly();
                AssemblyTitleAttribute titleAttr = null;
                AssemblyCompanyAttribute companyAttr = null;
                AssemblyCopyrightAttribute copyrightAttr = null;
                AssemblyProductAttribute productAttr = null;

                if (App != null)
                {
                    //
                    // Retrieve assembly attributes
                    //
                    foreach (object attr in App.GetCustomAttributes(false))
                    {
                        Type t = attr.GetType();
                        if (t == typeof(AssemblyTitleAttribute))
                            titleAttr = (AssemblyTitleAttribute)attr;
                        if (t == typeof(AssemblyCompanyAttribute))
                            companyAttr = (AssemblyCompanyAttribute)attr;
                        if (t == typeof(AssemblyCopyrightAttribute))
                            copyrightAttr = (AssemblyCopyrightAttribute)attr;
                        if (t == typeof(AssemblyProductAttribute))
                            productAttr = (AssemblyProductAttribute)attr;
                    }
                    //
                    // Retrieve file version build information
                    // 
                    FileVersionInfo FV = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                    // Null when the file has no version resource.
                    FileVersion = FV.FileVersion;
                    IsBeta = FV.FileBuildPart != 0;
                    //
                    // Retrieve assembly version
                    //
                    v = App.GetName().Version;
                    //
                    // Initialize all other statically-referenced values
                    //
                    AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // The AutoTest, IP maintenance and GAP-to-GAP roots all start as the
                    // application directory.
                    ATPath = AppPath;
                    Nve_IPMaintnenancePath = AppPath;
                    GapToGapPath = AppPath;
                    //
                    // Check if user has designated a specific project folder
                    //
                    ProjectPath = @"C:\nVe\Projects";
                    // Only a defined variable overrides the default, and its value is used as-is,
                    // without checking that the folder exists.
                    string PrjLoc = System.Environment.GetEnvironmentVariable("nveProjects");
                    if (PrjLoc != null)
                        ProjectPath = PrjLoc;
                    //
                    // Check if user has designated a specific template folder
                    //
                    TemplatePath = @"C:\nVe\Templates";
                    string TempLoc = System.Environment.GetEnvironmentVariable("nveTemplates");
                    if (TempLoc != null)
                        TemplatePath = TempLoc;
                    ProjectAlias = "nVe Project";
                    // Built from the alias: "nVe Project (not loaded)".
                    ProjectEmpty = ProjectAlias + " (not loaded)";
                    //
                    // Config file names
                    //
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

                    // The log and breakpoint config files share one extension.
                    ConfigFileExtLog = "CCC";

                    ConfigFileExtBp = "CCC";

                    ConfigStrDefaultUndef = ".Undefined!.";

                    // The leading space is part of each base name. The EGD control and EGD model
                    // views share the same base name.
                    NufViewBaseName = " Feedback";
                    DiagNosticsViewBaseName = " Diagnostics";
                    ModbusForceViewBaseName = " Modbus Force";
                    EgdControlViewBaseName = " View";
                    EgdModelViewBaseName = " View";
                    BreakpointsViewBaseName = " Breakpoints";

                    // Includes the trailing space, so "* " + tab text reads as "* Name".
                    ModifiedFlagTabDisplay = "* ";

                    // Replaces the -1 that means "use the executable's own default step". The
                    // value stays -1 only if there is no entry assembly or this block fails
                    // earlier.
                    DefaultSingleStepSize = 160;
                    SnapICFileExt = "nsi";
                }
                Title = titleAttr?.Title;
                CompanyName = companyAttr?.Company;
                Copyright = copyrightAttr?.Copyright;
                ProductName = productAttr?.Product;
                // Null, not empty, when the entry assembly or its version is unavailable.
                AssemblyVersion = (v != null) ? v.ToString() : null;
            }
            catch { }
        }
    }
}
