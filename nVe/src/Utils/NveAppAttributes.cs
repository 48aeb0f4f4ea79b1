using System;
using System.Reflection;
using System.IO;

namespace nVe.Utils
{
    internal static class NveAppAttributes
    {
        /// <summary>
        /// Runs once, on first use of any member. Values are fixed after that, since every setter
        /// is private.
        /// </summary>
        static NveAppAttributes()
        {
            // Try to get the following assembly info, but if any of these attributes
            // don't exist we'll silently fail.
            Version? ver = null;
            AssemblyTitleAttribute? AssemblyTitle = null;
            AssemblyCompanyAttribute? CompanyAttr = null;
            AssemblyCopyrightAttribute? CopyrightAttr = null;
            AssemblyProductAttribute? ProductAttr = null;
            try
            {
                // Defaults are set before any reflection, so a failure later leaves these members
                // empty (and the step size at -1). FileVersion, IsBeta, the path members and
                // ProjectEmpty have no default here and stay null or false on failure.
                Title = string.Empty;
                CompanyName = string.Empty;
                Copyright = string.Empty;
                ProductName = string.Empty;
                AssemblyVersion = string.Empty;
                ProjectAlias = string.Empty;
                LogConfigFile = string.Empty;

                ConfigFileGapBaseName = string.Empty;
                ConfigFileInSwBaseName = string.Empty;
                ConfigFileOutSwBaseName = string.Empty;
                ConfigFileXrefinBaseName = string.Empty;
                ConfigFileXrefoutBaseName = string.Empty;
                ConfigFileExtGap = string.Empty;
                ConfigFileExtInSw = string.Empty;
                ConfigFileExtOutSw = string.Empty;
                ConfigFileExtXrefinSw = string.Empty;
                ConfigFileExtXrefoutSw = string.Empty;
                ConfigFileExtLog = string.Empty;
                ConfigFileExtBp = string.Empty;
                ConfigStrDefaultUndef = string.Empty;

                NufViewBaseName = string.Empty;
                DiagNosticsViewBaseName = string.Empty;
                ModbusForceViewBaseName = string.Empty;
                EgdModelViewBaseName = string.Empty;
                EgdControlViewBaseName = string.Empty;
                BreakpointsViewBaseName = string.Empty;
                ModifiedFlagTabDisplay = string.Empty;
                DefaultSingleStepSize = -1;
                SnapICFileExt = string.Empty;

                var assembly = Assembly.GetEntryAssembly();
                if (assembly != null)
                {
                    // The exact type is compared, so an attribute subclass is not picked up.
                    foreach (var attr in assembly.GetCustomAttributes(false))
                    {
                        Type attrType = attr.GetType();

                        if (attrType == typeof(AssemblyTitleAttribute))
                            AssemblyTitle = (AssemblyTitleAttribute)attr;
                        if (attrType == typeof(AssemblyCompanyAttribute))
                            CompanyAttr = (AssemblyCompanyAttribute)attr;
                        if (attrType == typeof(AssemblyCopyrightAttribute))
                            CopyrightAttr = (AssemblyCopyrightAttribute)attr;
                        if (attrType == typeof(AssemblyProductAttribute))
                            ProductAttr= (AssemblyProductAttribute)attr;
                    }

                    // Version info comes from the assembly holding this code, while the attributes
                    // and version come from the entry assembly. They agree only when this code is
                    // in the executable.
                    var fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                    FileVersion = fileVersion.FileVersion;
                    IsBeta = (fileVersion.FileBuildPart != 0);

                    ver = assembly.GetName().Version;

                    // These tool folders always equal the install folder. They are not checked to
                    // exist.
                    AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    ATPath = AppPath;
                    Nve_IPMaintnenancePath = AppPath;
                    GapToGapPath = AppPath;

                    ProjectPath = @"C:\nVe\Projects";
                    // Any defined value replaces the default as given. It is neither validated nor
                    // created.
                    string? s = System.Environment.GetEnvironmentVariable("nveProjects");
                    if (s != null)
                    {
                        ProjectPath = s;
                    }

                    TemplatePath = @"C:\nVe\Templates";
                    s = System.Environment.GetEnvironmentVariable("nveTemplates");
                    if (s != null)
                    {
                        TemplatePath = s;
                    }

                    ProjectAlias = "nVe Project";
                    // Gives "nVe Project (not loaded)".
                    ProjectEmpty = $"{ProjectAlias} (not loaded)";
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
                    // Log and breakpoint files share this extension, so the extension alone does
                    // not tell them apart.
                    ConfigFileExtLog = "CCC";
                    ConfigFileExtBp = "CCC";
                    ConfigStrDefaultUndef = ".Undefined!.";

                    // The leading space lets each title be appended straight after a name.
                    NufViewBaseName = " Feedback";
                    DiagNosticsViewBaseName = " Diagnostics";
                    ModbusForceViewBaseName = " Modbus Force";
                    // The control and model views end in the same text.
                    EgdControlViewBaseName = " View";
                    EgdModelViewBaseName = " View";
                    BreakpointsViewBaseName = " Breakpoints";
                    ModifiedFlagTabDisplay = "* ";
                    DefaultSingleStepSize = 160;

                    SnapICFileExt = "nsi";
                }

                // These run even without an entry assembly. A missing attribute then replaces the
                // empty default with null.
                Title = AssemblyTitle?.Title;
                CompanyName = CompanyAttr?.Company;
                Copyright = CopyrightAttr?.Copyright;
                ProductName = ProductAttr?.Product;
                AssemblyVersion = ver?.ToString();

            }
            catch { // ignored 
                    }
        }

        public static string Title { get; private set; }
        public static string CompanyName { get; private set; }
        public static string Copyright { get; private set; }
        public static string ProductName { get; private set; }
        public static string AssemblyVersion { get; private set; }
        public static string FileVersion { get; private set; }

        static public bool IsBeta { get; private set; }

        public static string AppPath { get; private set; }
        public static string ProjectPath { get; private set; }      // current project is under sub-folder with same name as project
        public static string TemplatePath { get; private set; }
        public static string ProjectAlias { get; private set; }
        public static string ProjectEmpty { get; private set; }     // display this if no project is loaded
        public static string LogConfigFile { get; private set; }
        public static string ATPath { get; private set; }
        public static string Nve_IPMaintnenancePath { get; private set; }
        public static string GapToGapPath { get; private set; }
        public static string ConfigFileGapBaseName { get; private set; }       // the config-file is named ProjectName + this
        public static string ConfigFileInSwBaseName { get; private set; }      // the config-file is named ProjectName + this
        public static string ConfigFileOutSwBaseName { get; private set; }     // the config-file is named ProjectName + this
        public static string ConfigFileXrefinBaseName { get; private set; }     // the config-file is named ProjectName + this
        public static string ConfigFileXrefoutBaseName { get; private set; }    // the config-file is named ProjectName + this
        public static string ConfigFileExtGap { get; private set; }            // extension for Gap configuration-file
        public static string ConfigFileExtInSw { get; private set; }            // extension for input switches configuration-file
        public static string ConfigFileExtOutSw { get; private set; }           // extension for output switches configuration-file
        public static string ConfigFileExtXrefinSw { get; private set; }           // extension for XREFIN switches configuration-file
        public static string ConfigFileExtXrefoutSw { get; private set; }          // extension for XREFOUT switches configuration-file
        public static string ConfigFileExtLog { get; private set; }            // extension for Log configuration-file
        public static string ConfigFileExtBp { get; private set; }            // extension for Break-point configuration-file
        public static string ConfigStrDefaultUndef { get; private set; }      // display this if file is not defined.
        public static string NufViewBaseName { get; private set; }
        public static string DiagNosticsViewBaseName { get; private set; }
        public static string ModbusForceViewBaseName { get; private set; }
        public static string EgdModelViewBaseName { get; private set; }
        public static string EgdControlViewBaseName { get; private set; }
        public static string BreakpointsViewBaseName { get; private set; }
        public static string ModifiedFlagTabDisplay { get; private set; }   // add this to tab name to indicate tab/file has been modified but not saved
        public static int DefaultSingleStepSize { get; private set; }
        public static string SnapICFileExt { get; private set; }            // extension for configuration-files

    }
}
