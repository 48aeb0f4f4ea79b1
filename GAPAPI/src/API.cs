using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace GAPAPI
{
    /// <summary>
    /// Constant values shared between GAP and its clients
    /// </summary>
    public static class API
    {

        public const string SERVICE_NAME = "APIService";    // The WCF service name

        /// <summary>
        /// This value includes the leading dot, and the check is case-insensitive. So
        /// "Pump.template" matches, but "PumpTemplate" does not. A null file name throws before any
        /// comparison is made.
        /// </summary>
        public const string TEMPLATE_DOT_EXTENSION = ".Template";   // GAP 4 template file-name extension
        /// <summary>
        /// The undotted forms are not used by the file-name checks here. Keep them in step with the
        /// dotted forms below.
        /// </summary>
        public const string PROJECT_EXTENSION = "GAP4";     // GAP 4 project file-name extension
        public const string PROJECT_DOT_EXTENSION = ".GAP4";// GAP 4 project file-name extension
        /// <summary>
        /// IsProjectFileName accepts GAP 3 project names alongside GAP 4 ones, with or without the
        /// legacy flag.
        /// </summary>
        public const string PROJECT_EXTENSION_3_0 =
            "GAP3";                                         // GAP 3 project file-name extension
        public const string PROJECT_DOT_EXTENSION_3_0 =
            ".GAP3";                                        // GAP 3 project file-name extension
        /// <summary>
        /// This flag is appended after the dotted project extension, so IsProjectFileName accepts
        /// both "Plant.GAP4" and "Plant.GAP4$", and likewise for GAP3. If the flag changes, names
        /// saved with the old suffix will no longer be recognised as projects.
        /// </summary>
        public const string PROJECT_XMANIFEST = "$";        // Character to flag legacy GAP modules

        /// <summary>
        /// The group comes before the separator and the module name after it, for example
        /// "Group/Module".
        /// </summary>
        public const string MODULE_GROUP_SEPARATOR = "/";   // Separator between a module group and module name
        /// <summary>
        /// References and the alias and invert markers are single characters, so they must not
        /// appear inside plain names.
        /// </summary>
        public const string REFERENCE_SEPARATOR = ":";      // Separator denoting a reference    

        public const string ALIAS_SEPARATOR = "@";          // Denotes that the following term is a field alias   
        public const string INVERT_SEPARATOR = "!";         // Denotes that the following term is an inverted field 

        /// <summary>
        /// Return the name of the GAP service. Assumes a connection on the named pipe "GAP"
        /// </summary>
        /// <returns></returns>
        public static string Uri(int processId) => Uri(SERVICE_NAME, processId);

        /// <summary>
        /// Return the name of the GAP service. Assumes a connection on the default named pipe "GAP"
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static string Uri(string serviceName, int processId) => NetTcp ? $"net.tcp://127.0.0.1:{10000 + processId % 20000}/GAP/{serviceName}/{processId}" : $"net.pipe://localhost/GAP/{serviceName}/{processId}";

        /// <summary>
        /// True when the environment variable GAP_API_TRANSPORT is "net.tcp": GAP and its clients then
        /// talk over net.tcp on 127.0.0.1, port 10000 + processId % 20000, where named pipes are not
        /// available (Mono). Otherwise the named pipe is used.
        /// </summary>
        public static bool NetTcp => Environment.GetEnvironmentVariable("GAP_API_TRANSPORT") == "net.tcp";

        /// <summary>
        /// The binding for Uri(): net.tcp or the named pipe, either without transport security.
        /// On .NET (the PowerShell module) only net.tcp is available.
        /// </summary>
        public static Binding Binding(long maxReceivedMessageSize) => NetTcp
            ? new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = maxReceivedMessageSize }
#if NETFRAMEWORK
            : new NetNamedPipeBinding(NetNamedPipeSecurityMode.None) { MaxReceivedMessageSize = maxReceivedMessageSize };
#else
            : throw new PlatformNotSupportedException("The named pipe is not available on .NET; set GAP_API_TRANSPORT=net.tcp");
#endif

        /// <summary>
        /// Returns true if the supplied named is a GAP 4 template file
        /// </summary>
        public static bool IsTemplateFileName(string fileName) => fileName.EndsWith(TEMPLATE_DOT_EXTENSION, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Returns true if the supplied named is a GAP project file
        /// </summary>
        public static bool IsProjectFileName(string fileName) =>
            fileName.EndsWith(PROJECT_DOT_EXTENSION, StringComparison.InvariantCultureIgnoreCase) ||
            fileName.EndsWith($"{PROJECT_DOT_EXTENSION}{PROJECT_XMANIFEST}", StringComparison.InvariantCultureIgnoreCase) ||
            fileName.EndsWith(PROJECT_DOT_EXTENSION_3_0, StringComparison.InvariantCultureIgnoreCase) ||
            fileName.EndsWith($"{PROJECT_DOT_EXTENSION_3_0}{PROJECT_XMANIFEST}", StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Result status for all API operations
    /// </summary>
    public struct Result
    {
        public ResultCode ResultCode;
        public string Details;
        /// <summary>
        /// The parenthesised part is added only when Details is not null. A code with details
        /// prints as "Code (text)", and a code without details prints as the bare code.
        /// </summary>
        public override string ToString() => $"{ResultCode}{(Details != null ? " (" + Details + ")" : null)}";
    }

    /// <summary>
    /// Boolean property return value
    /// </summary>
    public struct BooleanResult
    {
        public Result Result;
        public bool Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// Integer property return value
    /// </summary>
    public struct IntegerResult
    {
        public Result Result;
        public int Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// String property return value
    /// </summary>
    public struct StringResult
    {
        public Result Result;
        public string Value;
        /// <summary>
        /// This returns Value as it is, so the result is null when no value was set.
        /// </summary>
        public override string ToString() => Value;
    }

    /// <summary>
    /// String array return value
    /// </summary>
    public struct StringArrayResult
    {
        public Result Result;
        public string[] Value;
        /// <summary>
        /// string.Join needs a non-null array. Null elements are joined as empty text, so { "a",
        /// null, "b" } gives "a,,b".
        /// </summary>
        public override string ToString() => string.Join(",", Value);
    }

    /// <summary>
    /// Describles a module publication
    /// </summary>
    public struct PublicationDetail
    {
        public string Revision;
        public string Date;
        public string cdrTimestamp;
        public string Approval;
        public string Description;
        /// <summary>
        /// A missing revision gives an empty string rather than null.
        /// </summary>
        public override string ToString() => Revision ?? "";
    }

    /// <summary>
    /// Publication return values
    /// </summary>
    public struct PublicationsResult
    {
        public Result Result;
        public PublicationDetail[] Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// Template file propertiesd return value 
    /// </summary>
    public struct TemplatePropertiesResult
    {
        public Result Result;
        public TemplateProperties Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// Completeness check details
    /// </summary>
    public struct CompletenessDetail
    {
        public Status Status;
        public string ItemName;
        public string Module;
        public string Sheet;
        public string UserBlock;
        public string Value;
        public string Message;
        public override string ToString() => $"{Status}";
    }

    /// <summary>
    /// Completeness check return value
    /// </summary>
    public struct CompletenessResult
    {
        public Result Result;
        /// <summary>
        /// Passed gives the overall outcome. Details lists the individual items behind that
        /// outcome, each with its own status.
        /// </summary>
        public bool Passed;
        public CompletenessDetail[] Details;
        public override string ToString() => $"{Passed}";
    }

    /// <summary>
    /// Project load result details
    /// </summary>
    public struct ProjectLoadDetail
    {
        public Status Status;
        public string Location;
        public string ItemName;
        public string Message;
        public override string ToString() => $"{Status}";
    }

    /// <summary>
    /// Project result value
    /// </summary>
    public struct ProjectLoadResult
    {
        public Result Result;
        public ProjectLoadDetail[] Details;
        public override string ToString() => $"{Details}";
    }

    /// <summary>
    /// Module export specification
    /// </summary>
    public struct ModuleExportSpec
    {

        /// <summary>
        /// The first member of each enum has the value zero. A default ModuleExportSpec therefore
        /// starts with build protection Default, edit protection ReadOnly and no sheet visibility
        /// array.
        /// </summary>
        public enum BuildProtection { Default, BuildDisabled, BuildEnabled };
        public enum EditProtection { ReadOnly, UnChanged };
        public enum Visibility { Default, Hidden, Visible };

        public string ModuleName;
        public EditProtection ModuleEditProtection;
        public BuildProtection ModuleBuildProtection;
        /// <summary>
        /// Slot 0 holds sheet 1. The caller must allocate this array, with at least one slot per
        /// sheet, before calling any of the sheet setters.
        /// </summary>
        public Visibility[] SheetVisibility;
        public EditProtection ParameterizationEditProtection;

        /// <summary>
        /// These setters change this struct in place. Calling them on a copy, such as a value read
        /// from a property or an array element taken into a local, leaves the original unchanged.
        /// </summary>
        public void SetEditProtectionReadOnly() => ModuleEditProtection = EditProtection.ReadOnly;
        public void SetEditProtectionUnChanged() => ModuleEditProtection = EditProtection.UnChanged;
        public void SetBuildProtectionDefault() => ModuleBuildProtection = BuildProtection.Default;
        public void SetBuildDisabled() => ModuleBuildProtection = BuildProtection.BuildDisabled;
        public void SetBuildEnabled() => ModuleBuildProtection = BuildProtection.BuildEnabled;
        /// <summary>
        /// The sheet number is 1-based, so sheet 1 writes index 0. A sheet number of 0 or below, or
        /// one past the array length, throws IndexOutOfRangeException. A null array throws
        /// NullReferenceException.
        /// </summary>
        public void SetSheetVisibilityDefault(int sheetNumber) => SheetVisibility[sheetNumber - 1] = Visibility.Default;
        public void SetSheetHidden(int sheetNumber) => SheetVisibility[sheetNumber - 1] = Visibility.Hidden;
        public void SetSheetVisible(int sheetNumber) => SheetVisibility[sheetNumber - 1] = Visibility.Visible;
        public void SetParameterizationEditProtectionReadOnly() => ParameterizationEditProtection = EditProtection.ReadOnly;
        public void SetParameterizationEditProtectionUnChanged() => ParameterizationEditProtection = EditProtection.UnChanged;
    }

    /// <summary>
    /// Details of database import errors
    /// </summary>
    public struct DatabaseImportDetail
    {
        public Status Status;
        public string ItemName;
        public string Module;
        public string Sheet;
        public string UserBlock;
        public string Value;
        public string Message;
        public override string ToString() => $"{Status}";
    }

    /// <summary>
    /// Database import result value
    /// </summary>
    public struct DatabaseImportResult
    {
        public Result Result;
        public DatabaseImportDetail[] Details;
        public override string ToString() => $"{Details}";
    }

    /// <summary>
    /// Tunable location package
    /// </summary>
    public struct ImportTunableDetail
    {
        public string Name;
        public Status Status;
        public string Category;
        public string BlockName;
        public string Field;
        public string Module;
        public string Sheet;
        public string GAPValue;
        public string ImportValue;
        public string Range;
        public string Message;
        public override string ToString() => Name ?? "";
    }


    /// <summary>
    /// Tunables import result value
    ///  </summary>
    public struct ImportTunablesResult
    {
        public Result Result;
        public ImportTunableDetail[] Details;
        public override string ToString() => $"{Details}";
    }

    /// <summary>
    /// Block/UserBlock bounds
    /// </summary>
    public struct Bounds
    {
        public int X;
        public int Y;
        public int W;
        public int H;
        /// <summary>
        /// Doubled braces in the interpolated string produce literal braces. For example, X=1 Y=2
        /// W=3 H=4 prints as "{X = 1 Y = 2 W = 3 H = 4}".
        /// </summary>
        public override string ToString() => $"{{X = {X} Y = {Y} W = {W} H = {H}}}";
    }

    /// <summary>
    /// Block/UserBlock bounds result value
    /// </summary>
    public struct BoundsResult
    {
        public Result Result;
        public Bounds Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// Fields return by GetProperties and SetProperties
    /// Fields that are not used are set to null
    /// </summary>
    public struct ProjectProperties
    {
        /// <summary>
        /// Only reference fields can be null when unused. The bool fields in this struct default to
        /// false instead.
        /// </summary>
        public string Name;

        public bool ExternalMode;

        public string CoverSheetSize;
        public string Title;
        public string CompanyName;
        public string CompanyInfo;
        public string ProjectNumber;
        public string ItemNumber;
        public string CodeIdentNo;
        public string Comments;
        public string CoverSheetNotice;

        public bool IsPublished;
        public bool HasBeenPublished;
        public string LastPublishRevision;
        public string LastPublishDate;
        public string LastSaveDate;
        public string CdrTimestamp;

        public string DefaultCdrFileSpec;
        public string EffectiveCdrFileName;
        public string CoderExecutablePath;
        public string NetsimCoderExecutablePath;

        public string NetSim_ExecutablePath;
        public string NetSim_Options;

        public override string ToString() => Name;
    }

    /// <summary>
    /// Project properties result value
    /// </summary>
    public struct ProjectPropertiesResult
    {
        public Result Result;
        public ProjectProperties Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// Module properties
    /// </summary>
    public struct ModuleProperties
    {
        public string Name;

        public int NumSheets;

        public string CoverSheetSize;
        public string Title;
        public string CompanyName;
        public string CompanyInfo;
        public string ProjectNumber;
        public string ItemNumber;
        public string CodeIdentNo;
        public string Comments;
        public string CoverSheetNotice;
        public string SheetNotice;

        public bool IsPublished;
        public bool HasBeenPublished;
        public string LastPublishRevision;
        public string LastPublishDate;
        public string LastSaveDate;
        public string CdrTimestamp;
        /// <summary>
        /// These counters are integers and start at zero when nothing has been recorded.
        /// </summary>
        public int SavesSinceLastPublish;
        public int SavesSinceNew;

        public string ExternalBaseTimestamp;
        public string ExternalDirectory;
        public string EffectiveExternalFilename;

        public bool IsReadOnly;
        public bool HasPassword;
        public bool IsLocked;
        public bool DisallowBuildWhenLocked;

        public override string ToString() => Name;
    }

    /// <summary>
    /// Module properties result value
    /// </summary>
    public struct ModulePropertiesResult
    {
        public Result Result;
        public ModuleProperties Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// Sheet properties
    /// </summary>
    public struct SheetProperties
    {
        public string Category;
        public string Description;
        public string LongDescription;
        public string Comments;
        public string SizeName;
        public Bounds DrawingBounds;
        public string LastPublishRevision;
        public string LastPublishDate;
        public string LastSaveDate;
        public string CdrTimestamp;
        public int SavesSinceLastPublish;
        public int SavesSinceNew;
        public bool AllowViewWhenLocked;

        /// <summary>
        /// A null Category or Description prints as empty text, for example " (Pump)".
        /// </summary>
        public override string ToString() => $"{Category} ({Description})";
    }

    /// <summary>
    /// Sheet properties return value
    /// </summary>
    public struct SheetPropertiesResult
    {
        public Result Result;
        public SheetProperties Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// UserBlock properties
    /// </summary>
    public struct BlockProperties
    {
        public string Name;
        public string Type;
        public bool IsUserBlock;
        public bool IsCUserBlock;
        public string UserBlockType;
        public string UserBlockBaseType;
        public bool IsHardwareBlock;

        public string Category;
        public string BlockName;
        public string Rategroup;

        public string DataType;
        public bool ConstantValueDisallowed;
        public bool TunableValueDisallowed;
        public bool ReferenceValueDisallowed;
        public string LiteralValues;
        public string LowUserLimit;
        public string HighUserLimit;
        public string UserDefaultValue;
        public string ExpectedReferenceValue;
        public bool IsParameterizationDisabled;

        public string Description;
        public string Group;
        public string Usage;
        public string Units;
        public string DocumentationStyle;
        public bool IsDescriptionShown;
        public bool IsGroupShown;
        public bool IsUsageShown;
        public bool IsUnitsShown;

        public bool SuppressInputEncapsulationWarnings;
        public bool SuppressOutputEncapsulationWarnings;

        public string Module;
        public string Sheet;
        public int SheetNumber;

        /// <summary>
        /// These hold the same four values as Bounds, but stored directly on the block rather than
        /// grouped.
        /// </summary>
        public int X;
        public int Y;
        public int W;
        public int H;      

        public bool IsSpecialShape;
        public bool SupportsMinimumWidth;
        /// <summary>
        /// MinimumWidth is only meaningful when SupportsMinimumWidth is true.
        /// </summary>
        public int MinimumWidth;

        public override string ToString() => $"{Name} ({Type})";
    }

    /// <summary>
    /// Block Properties return value
    /// </summary>
    public struct BlockPropertiesResult
    {
        public Result Result;
        public BlockProperties Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// Field properties
    /// </summary>
    public struct FieldProperties
    {
        public string Name;
        public string FullName;
        public string BlockName;

        public string DataType;
        public bool AllowsConstant;
        public bool AllowsTunable;
        public bool AllowsReference;
        public bool IsMandatory;
        /// <summary>
        /// The allowed values are passed as separate strings here, whereas BlockProperties carries
        /// LiteralValues as a single string.
        /// </summary>
        public string[] AllowedValues;
        public string LowUserLimit;
        public string HighUserLimit;
        public string UserDefaultValue;
        public string ExpectedReferenceValue;
        public bool IsParameterizationDisabled;

        public bool IsShown;
        public bool IsConnectedByLink;
        public bool HasInvertBubble;
        public bool IsInputField;

        public string Value;
        public bool IsReference;

        public int NumReferences;
        /// <summary>
        /// Repeat numbers and the reference count are integers that default to zero when not set.
        /// </summary>
        public int RepeatNumber;
        public int GroupRepeatNumber;

        /// <summary>
        /// Null parts are concatenated as empty text, so a field with no data type prints as "Name
        /// ()".
        /// </summary>
        public override string ToString() => FullName + " (" + DataType + ")";
    }

    /// <summary>
    /// Field properties result value
    /// </summary>
    public struct FieldPropertiesResult
    {
        public Result Result;
        public FieldProperties Value;
        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// Field input value
    /// </summary>
    public struct InputValueResult
    {
        public Result Result;
        public string Value;
        public bool HasInvertBubble;
        /// <summary>
        /// The " (Inverted)" suffix is added only when the field carries an invert bubble.
        /// </summary>
        public override string ToString() => !HasInvertBubble ? $"{Value}" : $"{Value} (Inverted)";
    }

    /// <summary>
    /// Error package details
    /// </summary>
    public struct ErrorDetail
    {
        public Status Status;
        public string ItemName;
        public string Value;
        public string Message;
        public override string ToString() => $"{Status}";
    }

    /// <summary>
    /// Error package result value
    /// </summary>
    public struct ErrorResult
    {
        public Result Result;
        public ErrorDetail[] Value;
        public override string ToString() => $"{Value}";
    }

}
