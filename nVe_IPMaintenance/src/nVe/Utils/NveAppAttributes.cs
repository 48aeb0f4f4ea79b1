using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace nVe.Utils
{
    static class NveAppAttributes
    {
        public static string Title { get; }
        public static string CompanyName { get; }
        public static string Copyright { get; }
        public static string ProductName { get; }
        public static string AssemblyVersion { get; }
        public static string FileVersion { get; }
        public static bool IsBeta { get; }
        public static string AppPath { get; }
        public static string ProjectPath { get; }
        public static string TemplatePath { get; }

        public static string ProjectAlias { get; }
        public static string ProjectEmpty { get; }
        public static string LogConfigFile { get; }
        public static string ATPath { get; }
        public static string Nve_IPMaintnenancePath { get; }
        public static string GapToGapPath { get; }

        public static string ConfigFileGapBaseName { get; }
        public static string ConfigFileInSwBaseName { get; }
        public static string ConfigFileOutSwBaseName { get; }
        public static string ConfigFileXrefinBaseName { get; }
        public static string ConfigFileXrefoutBaseName { get; }
        public static string ConfigFileExtGap { get; }
        public static string ConfigFileExtInSw { get; }
        public static string ConfigFileExtOutSw { get; }
        public static string ConfigFileExtXrefinSw { get; }
        public static string ConfigFileExtXrefoutSw { get; }
        public static string ConfigFileExtLog { get; }
        public static string ConfigFileExtBp { get; }
        public static string ConfigStrDefaultUndef { get; }

        public static string NufViewBaseName { get; }
        public static string DiagNosticsViewBaseName { get; }
        public static string ModbusForceViewBaseName { get; }
        public static string EgdModelViewBaseName { get; }
        public static string EgdControlViewBaseName { get; }
        public static string BreakpointsViewBaseName { get; }
        public static string ModifiedFlagTabDisplay { get; }

        public static int DefaultSingleStepSize { get; }
        public static string SnapICFileExt { get; }

        /// <summary>
        /// Runs once, before the first use of any member. Nothing can change these values
        /// afterwards because every property is get-only.
        /// </summary>
        static NveAppAttributes()
        {
            Title = string.Empty;
            CompanyName = string.Empty;
            Copyright = string.Empty;
            ProductName = string.Empty;
            AssemblyVersion = string.Empty;
            FileVersion = string.Empty;
            IsBeta = false;
            AppPath = string.Empty;
            ProjectPath = string.Empty;
            TemplatePath = string.Empty;
            ProjectAlias = string.Empty;
            ProjectEmpty = string.Empty;
            LogConfigFile = string.Empty;
            ATPath = string.Empty;
            Nve_IPMaintnenancePath = string.Empty;
            GapToGapPath = string.Empty;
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
            // -1 marks the step size as unset. It stays -1 when no entry assembly is found or when
            // an earlier step in the try block throws.
            DefaultSingleStepSize = -1;
            SnapICFileExt = string.Empty;

            Version appVersion = default;
            AssemblyTitleAttribute attrTitle = default;
            AssemblyCompanyAttribute attrCompany = default;
            AssemblyCopyrightAttribute attrCopyright = default;
            AssemblyProductAttribute attrProduct = default;
            try
            {
                // GetEntryAssembly can return null, for example when managed code is hosted by an
                // unmanaged process. In that case the whole block below is skipped.
                Assembly assem = Assembly.GetEntryAssembly();
                if (assem != null)
                {
                    // Types are compared exactly, so a subclass of one of these attributes is not
                    // picked up. If a type appeared more than once, the last one seen would be
                    // kept.
                    foreach (Object attr in assem.GetCustomAttributes(false))
                    {
                        var type = attr.GetType();
                        if (type == typeof(AssemblyTitleAttribute))
                        {
                            attrTitle = (AssemblyTitleAttribute)attr;
                        }
                        if (type == typeof(AssemblyCompanyAttribute))
                        {
                            attrCompany = (AssemblyCompanyAttribute)attr;
                        }
                        if (type == typeof(AssemblyCopyrightAttribute))
                        {
                            attrCopyright = (AssemblyCopyrightAttribute)attr;
                        }
                        if (type == typeof(AssemblyProductAttribute))
                        {
                            attrProduct = (AssemblyProductAttribute)attr;
                        }
                    }
                    // File version and folder come from the executing assembly, the one holding
                    // this class, while the attributes above come from the entry assembly. The two
                    // coincide only when this class is compiled into the executable.
                    FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                    FileVersion = ver.FileVersion;
                    IsBeta = ver.FileBuildPart != 0;

                    appVersion = assem.GetName().Version;
                    AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    ATPath = AppPath;
                    Nve_IPMaintnenancePath = AppPath;
                    GapToGapPath = AppPath;
                    ProjectPath = @"C:\nVe\Projects";
                    string strTmp = Environment.GetEnvironmentVariable("nveProjects");
                    // Only null is tested, so a variable that is defined but empty still replaces
                    // the default folder. The template check below behaves the same way.
                    if (strTmp != null)
                    {
                        ProjectPath = strTmp; // override with the project location specified in nveProjects env variable
                    }
                    TemplatePath = @"C:\nVe\Templates";
                    strTmp = Environment.GetEnvironmentVariable("nveTemplates");
                    if (strTmp != null)
                    {
                        TemplatePath = strTmp; // override with the template location specified in nveTemplates env variable
                    }

                    ProjectAlias = "nVe Project";
                    // Gives "nVe Project (not loaded)".
                    ProjectEmpty = ProjectAlias + " (not loaded)";

                    // Default configuration file settings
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

                    NufViewBaseName = " Feedback";
                    DiagNosticsViewBaseName = " Diagnostics";
                    ModbusForceViewBaseName = " Modbus Force";
                    EgdControlViewBaseName = " View";
                    EgdModelViewBaseName = " View";
                    BreakpointsViewBaseName = " Breakpoints";

                    ModifiedFlagTabDisplay = "* ";

                    DefaultSingleStepSize = 160;

                    SnapICFileExt = "nsi";
                }

                // These assignments sit outside the entry-assembly check. With no entry assembly,
                // or when an attribute is absent, the property becomes null instead of keeping its
                // empty default.
                Title = attrTitle?.Title;
                CompanyName = attrCompany?.Company;
                Copyright = attrCopyright?.Copyright;
                ProductName = attrProduct?.Product;
                AssemblyVersion = appVersion?.ToString();
            }
            catch 
            {
                // ignore failure to load assembly attributes in this case
            }
        }
    } // end class NveAppAttributes
}
