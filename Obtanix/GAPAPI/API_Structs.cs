/*
 * Plain data structs carry the results of API calls. A Result holds a code and details, and each
 * typed result struct pairs one Result with a Value or Details array. Each ToString gives a short
 * one-field summary rather than the whole content. ModuleExportSpec gathers export settings
 * through small setters, with sheet numbers starting at 1. The detail structs describe the outcome
 * for each item of a completeness check, a database import or a tunable import.
 */
using System;
using System.ComponentModel;

namespace Obtanix.GAPAPI
{
    //
    // Structs returned from API calls
    //
    public struct Result
    {
        public ResultCode ResultCode;
        public string Details;

        /// <summary>
        /// Return a string for this result.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the code is shown, and Details is left out of the text.
            return string.Format("{0}", ResultCode);
        }
    }

    public struct BooleanResult
    {
        public Result Result;
        public bool Value;

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }
    }

    public struct IntegerResult
    {
        public Result Result;
        public int Value;

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }
    }

    public struct StringResult
    {
        public Result Result;
        public string Value;

        public override string ToString()
        {
            // Value is returned as it is, so a null Value gives null.
            return Value;
        }
    }

    public struct StringArrayResult
    {
        public Result Result;
        public string[] Value;

        public override string ToString()
        {
            // The elements are joined with commas, so {"A","B"} gives "A,B". A null Value makes
            // string.Join throw ArgumentNullException.
            return string.Join(",", Value);
        }
    }

    public struct PublicationDetail
    {
        public string Revision;     // Usually a letter, date, or number string.
        public string Date;         // For generated publications. Local date/time.
        public string cdrTimestamp; // For verified publications.
        public string Approval;     // For verified publications.
        public string Description;

        /// <summary>
        /// returns the revision. This is a very shallow indicator of the Publication
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Revision gives an empty string.
            return Revision?.ToString() ?? "";
        }
    }

    public struct PublicationsResult
    {
        public Result Result;
        public PublicationDetail[] Value;

        public override string ToString()
        {
            // Formatting an array does not list its elements: the text is the array's type name.
            return string.Format("{0}", Value);
        }
    }

    public struct TemplatePropertiesResult
    {
        public Result Result;
        public TemplateProperties Value;

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }
    }

    public struct CompletenessDetail
    {
        public Status Status;
        public string ItemName;
        public string Module;
        public string Sheet;
        public string UserBlock;
        public string Value;
        public string Message;

        public override string ToString()
        {
            return string.Format("{0}", Status);
        }
    }

    public struct CompletenessResult
    {
        public Result Result;
        /// <summary>
        /// ToString reports only this flag, not the items in Details.
        /// </summary>
        public bool Passed;
        public CompletenessDetail[] Details;

        public override string ToString()
        {
            return string.Format("{0}", Passed);
        }
    }

    public struct ModuleExportSpec
    {
        public string ModuleName;
        public EditProtection ModuleEditProtection;
        public BuildProtection ModuleBuildProtection;
        /// <summary>
        /// Indexed by sheet number minus one. The setters never allocate this array, so it must
        /// already hold at least as many entries as the highest sheet number used. Sheet 0 or a
        /// null array throws.
        /// </summary>
        public Visibility[] SheetVisibility;
        public EditProtection ParameterizationEditProtection;

        /// <summary>
        /// These setters change the struct in place. Call them on a variable, because a call on a
        /// copy, such as a value read from a property, changes only the copy.
        /// </summary>
        public void SetEditProtectionReadOnly()
        {
            ModuleEditProtection = EditProtection.ReadOnly;
        }

        public void SetEditProtectionUnChanged()
        {
            ModuleEditProtection = EditProtection.UnChanged;
        }

        public void SetBuildProtectionDefault()
        {
            ModuleBuildProtection = BuildProtection.Default;
        }

        public void SetBuildDisabled()
        {
            ModuleBuildProtection = BuildProtection.BuildDisabled;
        }

        public void SetBuildEnabled()
        {
            ModuleBuildProtection = BuildProtection.BuildEnabled;
        }

        public void SetSheetVisibilityDefault(int sheetNumber)
        {
            // SetSheetHidden(3) writes index 2, and the other setters below map sheet numbers the
            // same way.
            SheetVisibility[sheetNumber - 1] = Visibility.Default;
        }

        public void SetSheetHidden(int sheetNumber)
        {
            SheetVisibility[sheetNumber - 1] = Visibility.Hidden;
        }

        public void SetSheetVisible(int sheetNumber)
        {
            SheetVisibility[sheetNumber - 1] = Visibility.Visible;
        }

        public void SetParameterizationEditProtectionReadOnly()
        {
            ParameterizationEditProtection = EditProtection.ReadOnly;
        }

        public void SetParameterizationEditProtectionUnChanged()
        {
            ParameterizationEditProtection = EditProtection.UnChanged;
        }


        /// <summary>
        /// ReadOnly is the value 0, so a zero-initialized spec has read-only edit protection for
        /// both the module and the parameterization.
        /// </summary>
        public enum EditProtection
        {
            ReadOnly,
            UnChanged,
        }

        /// <summary>
        /// Default is 0, so a zero-initialized spec has BuildProtection.Default.
        /// </summary>
        public enum BuildProtection
        {
            Default,
            BuildDisabled,
            BuildEnabled,
        }

        /// <summary>
        /// Default is 0, so new array entries start as Visibility.Default.
        /// </summary>
        public enum Visibility
        {
            Default,
            Hidden,
            Visible,
        }
    }

    public struct DatabaseImportDetail
    {
        public Status Status;
        public string ItemName;
        public string Module;
        public string Sheet;
        public string UserBlock;
        public string Value;    // attempted import value or parameterization edits after success
        public string Message;  // usually used for error details.

        public override string ToString()
        {
            return string.Format("{0}", Status);
        }
    }

    public struct DatabaseImportResult
    {
        public Result Result;
        public DatabaseImportDetail[] Details;

        public override string ToString()
        {
            // This shows the array's type name, not the detail entries.
            return string.Format("{0}", Details);
        }
    }

    public struct ImportTunableDetail
    {
        //
        // return values
        //
        public string Name;
        public Status Status;
        public string Category;
        public string BlockName;
        public string Field;
        public string Module;
        public string Sheet;
        public string GAPValue;     // value in gap before import
        public string ImportValue;  // value from xml
        public string Range;
        public string Message;  // usually used for error details.

        public override string ToString()
        {
            // A null Name gives an empty string.
            return Name?.ToString() ?? "";
        }
    }

    public struct ImportTunablesResult
    {
        public Result Result;
        public ImportTunableDetail[] Details;

        public override string ToString()
        {
            // This shows the array's type name, not the tunable entries.
            return string.Format("{0}", Details);
        }
    }

    public struct Bounds
    {
        public int X;
        public int Y;
        public int W;
        public int H;

        public override string ToString()
        {
            // Doubled braces produce literal braces, so X=1, Y=2, W=3, H=4 gives "{X = 1 Y = 2 W =
            // 3 H = 4}".
            return string.Format("{{X = {0} Y = {1} W = {2} H = {3}}}", X, Y, W, H);
        }
    }

    public struct BoundsResult
    {
        public Result Result;
        public Bounds Value;

        public override string ToString()
        {
            // The text comes from Bounds.ToString, so it is the bracketed X, Y, W, H form.
            return string.Format("{0}", Value);
        }
    }

    public struct ProjectProperties
    {
        //
        // keep this up to date with any additions!
        //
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
        public string NetsimCoderExecutablePath; // Coder.exe used by NetSim.  Legacy, can be same as the Coder exe
        public string NetSimCE_ExecutablePath; // "CG File Generator.exe"
        public string NetSimCE_Options; // Command line options for NetSimCE

        public override string ToString()
        {
            // Only the name is returned, so this can be null.
            return this.Name;
        }
    }

    public struct ProjectPropertiesResult
    {
        public Result Result;
        public ProjectProperties Value;

        public override string ToString()
        {
            // The Value goes through ProjectProperties.ToString, so this shows the project Name,
            // and a null Name gives an empty string.
            return string.Format("{0}", Value);
        }
    }
}
