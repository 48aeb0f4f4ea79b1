/*
 * Declares the WCF service contract that a client uses to drive the editor remotely. It covers
 * logging, editing control, projects, modules and sheets, publishing, import and export, builds,
 * monitoring, blocks, fields, repeat groups, links, undo and block definitions. Each operation
 * returns a GAPAPI result type: a plain Result for actions and a typed result for queries, with
 * ResultArrayResult and ModuleExportSpecResult in Results.cs showing the shape of a Result plus a
 * Value. Targets are named by strings: modules by moduleName, sheets by moduleName plus
 * sheetNumber, blocks by blockName, fields by full field name and definitions by blockType.
 * Project-level operations take no project argument, so they work on a project the service already
 * holds, such as one loaded by OpenProject.
 */
namespace GAPAPI {
    using System;
    using System.ServiceModel;

    /// <summary>
    /// WCF exposes only members that carry [OperationContract], and each operation name in a
    /// contract must be unique. Variants are therefore told apart by suffixes such as
    /// StartMonitoring_SOS rather than by overloads, and a new member needs both the attribute and
    /// an unused name. Every parameter and return type crosses the wire and must stay serializable.
    /// Renaming or retyping an operation changes the contract that existing clients were built
    /// against.
    /// </summary>
    [ServiceContract]
    public interface IAPI {
        // Testing
        [OperationContract] GAPAPI.Result Ping();

        // Logging
        [OperationContract] GAPAPI.Result EnableAPILog(string logFileName);
        /// <summary>
        /// Unlike EnableAPILog, this takes no file name, so the caller cannot choose which log it
        /// applies to.
        /// </summary>
        [OperationContract] GAPAPI.Result DisableAPILog();

        // General
        [OperationContract] GAPAPI.Result EnableUserEditing();
        /// <summary>
        /// Counterpart of EnableUserEditing; both take no argument and report only through Result,
        /// so the caller checks Result to learn whether the change took effect.
        /// </summary>
        [OperationContract] GAPAPI.Result DisableUserEditing();
        /// <summary>
        /// This is the only operation in the contract that takes an account, and no operation here
        /// reverses it.
        /// </summary>
        [OperationContract] GAPAPI.Result EnablePrivilegedAPIFunctions(string account);
        /// <summary>
        /// Selects the archived revision by an integer, whereas the Publish operations take
        /// revision as a free string.
        /// </summary>
        [OperationContract] GAPAPI.Result OLC_ReplaceWithArchivedRevision(int revisionNumber);
        /// <summary>
        /// SetAlwaysOnTop and ResetAlwaysOnTop take no arguments and form an on/off pair; the
        /// contract has no query for the current setting.
        /// </summary>
        [OperationContract] GAPAPI.Result SetAlwaysOnTop();
        [OperationContract] GAPAPI.Result ResetAlwaysOnTop();
        /// <summary>
        /// SetAlias stores a string that GetAlias returns in a StringResult; no other operation
        /// here takes an alias as an argument.
        /// </summary>
        [OperationContract] GAPAPI.Result SetAlias(string alias);
        [OperationContract] GAPAPI.StringResult GetAlias();
        
        /// <summary>
        /// CloseDialogs takes no argument, so it cannot pick a dialog; Close is a separate
        /// operation.
        /// </summary>
        [OperationContract] GAPAPI.Result CloseDialogs();
        [OperationContract] GAPAPI.Result Close();
        
        // Project
        [OperationContract] GAPAPI.ProjectPropertiesResult GetProjectProperties();
        [OperationContract] GAPAPI.StringResult GetProjectFileName();
        /// <summary>
        /// The project change log comes back as a string array, whereas GetModuleChangeLog and
        /// GetSheetChangeLog return a single string.
        /// </summary>
        [OperationContract] GAPAPI.StringArrayResult GetProjectChangeLog();
        /// <summary>
        /// PublicationsResult is shared with GetModulePublications and
        /// GetModuleParameterizationPublications, so one client-side reader handles all three
        /// levels.
        /// </summary>
        [OperationContract] GAPAPI.PublicationsResult GetProjectPublications();
        /// <summary>
        /// IsProjectPublished and HasProjectBeenPublished are separate operations with the same
        /// BooleanResult shape; the module and parameterization sections repeat the same pair.
        /// </summary>
        [OperationContract] GAPAPI.BooleanResult IsProjectPublished();
        [OperationContract] GAPAPI.BooleanResult HasProjectBeenPublished();
        /// <summary>
        /// Returns a StringResult rather than a plain Result, so publishing hands a string back to
        /// the caller. revision, approval and description are free strings. PublishModule and
        /// PublishModuleParameterization take the same four arguments after a leading moduleName.
        /// </summary>
        [OperationContract] GAPAPI.StringResult PublishProject(string revision, string approval, string description, bool discardChangeLogOnFirstPublish);
	    /// <summary>
	    /// UnPublishProject takes no revision, so it cannot name which publication to withdraw.
	    /// </summary>
	    [OperationContract] GAPAPI.Result UnPublishProject();

        /// <summary>
        /// Separate executable paths are exposed for the coder and the Netsim coder; both are
        /// read-only, with no setter in the contract.
        /// </summary>
        [OperationContract] GAPAPI.StringResult GetCoderExecutablePath();
        [OperationContract] GAPAPI.StringResult GetNetsimCoderExecutablePath();

        /// <summary>
        /// The CDR file spec has both a getter and SetCdrFileSpec, but GetCdrFilePath has no
        /// setter, so the path can only be read.
        /// </summary>
        [OperationContract] GAPAPI.StringResult GetCdrFileSpec();
        [OperationContract] GAPAPI.Result SetCdrFileSpec(string fileSpec);
        [OperationContract] GAPAPI.StringResult GetCdrFilePath();

        // Template / Product
        [OperationContract] GAPAPI.TemplatePropertiesResult GetTemplateProperties();
        /// <summary>
        /// The includeRestrictedBlockTypes flag shapes the returned list; GetSupportedBlockTypes
        /// and GetRestrictedBlockTypes in the BlockDef section list block types without such a
        /// flag.
        /// </summary>
        [OperationContract] GAPAPI.StringArrayResult GetAllTemplateBlockTypes(bool includeRestrictedBlockTypes);

        // Modules
        [OperationContract] GAPAPI.StringArrayResult GetModuleNames();
        /// <summary>
        /// Module groups are addressed by an int rootItemNumber. CreateModuleGroupAt,
        /// RenameModuleGroupContaining and DissolveModuleGroupContaining are the forms that take a
        /// moduleName instead of the number.
        /// </summary>
        [OperationContract] GAPAPI.StringArrayResult GetModuleGroupItemNames(int rootItemNumber);
        [OperationContract] GAPAPI.StringArrayResult GetModuleGroupPaths();
        /// <summary>
        /// SetModuleGroupPaths takes the same string[] shape that GetModuleGroupPaths returns, so a
        /// client can read, edit and write back the whole set in one round trip.
        /// </summary>
        [OperationContract] GAPAPI.Result SetModuleGroupPaths(string[] moduleGroupPaths);
        /// <summary>
        /// The moduleNames array lists the modules to place in the new group named groupName.
        /// </summary>
        [OperationContract] GAPAPI.Result CreateModuleGroup(int rootItemNumber, string groupName, string[] moduleNames);
        [OperationContract] GAPAPI.Result CreateModuleGroupAt(string moduleName, string groupName, string[] moduleNames);
        [OperationContract] GAPAPI.Result RenameModuleGroup(int rootItemNumber, string newName);
        [OperationContract] GAPAPI.Result RenameModuleGroupContaining(string moduleName, string newName);
        [OperationContract] GAPAPI.Result DissolveModuleGroup(int rootItemNumber);
        [OperationContract] GAPAPI.Result DissolveModuleGroupContaining(string moduleName);

        // Project Action
        [OperationContract] GAPAPI.Result OpenProject(string fileName);
        /// <summary>
        /// Unlike OpenProject, which returns a plain Result, CoerceConvertProject returns a
        /// ProjectLoadResult and takes a templateFileName as well as the project file.
        /// </summary>
        [OperationContract] GAPAPI.ProjectLoadResult CoerceConvertProject(string fileName, string templateFileName);
        /// <summary>
        /// SaveProject and SaveProjectAs both take saveComments; only SaveProjectAs takes a new
        /// fileName.
        /// </summary>
        [OperationContract] GAPAPI.Result SaveProject(string saveComments);
        [OperationContract] GAPAPI.Result SaveProjectAs(string fileName, string saveComments);

        // Project Data
        [OperationContract] GAPAPI.BooleanResult GetExternalMode();
        /// <summary>
        /// External mode is a bool that GetExternalMode reads and SetExternalMode writes through
        /// its set argument.
        /// </summary>
        [OperationContract] GAPAPI.Result SetExternalMode(bool set);
        /// <summary>
        /// From here on, the project data operations come in Get/Set pairs over single strings.
        /// Module-level copies of the same fields appear under Module Details and take a leading
        /// moduleName.
        /// </summary>
        [OperationContract] GAPAPI.StringResult GetProjectCoverSheetSize();
        [OperationContract] GAPAPI.Result SetProjectCoverSheetSize(string sizeName);
        [OperationContract] GAPAPI.StringResult GetProjectTitle();
        [OperationContract] GAPAPI.Result SetProjectTitle(string sizeName);
        [OperationContract] GAPAPI.StringResult GetProjectCompanyName();
        [OperationContract] GAPAPI.Result SetProjectCompanyName(string companyName);
        [OperationContract] GAPAPI.StringResult GetProjectCompanyInfo();
        [OperationContract] GAPAPI.Result SetProjectCompanyInfo(string companyInfo);
        [OperationContract] GAPAPI.StringResult GetProjectProjectNumber();
        [OperationContract] GAPAPI.Result SetProjectProjectNumber(string projectNumber);
        [OperationContract] GAPAPI.StringResult GetProjectItemNumber();
        [OperationContract] GAPAPI.Result SetProjectItemNumber(string itemNumber);
        [OperationContract] GAPAPI.StringResult GetProjectCodeIdentNo();
        [OperationContract] GAPAPI.Result SetProjectCodeIdentNo(string codeIdentNo);
        [OperationContract] GAPAPI.StringResult GetProjectComments();
        [OperationContract] GAPAPI.Result SetProjectComments(string comments);
        [OperationContract] GAPAPI.StringResult GetProjectCoverSheetNotice();
        [OperationContract] GAPAPI.Result SetProjectCoverSheetNotice(string coverSheetNotice);

        // Edit
        [OperationContract] GAPAPI.StringResult InsertNewModule(int rootItemNumber, int groupModuleNumber, string newModuleName);
        /// <summary>
        /// InsertNewModuleBefore, InsertNewModuleAfter and AppendNewModule, like InsertNewModule,
        /// return a StringResult rather than a plain Result, so each insert hands a string back.
        /// </summary>
        [OperationContract] GAPAPI.StringResult InsertNewModuleBefore(string moduleName, string newModuleName);
        [OperationContract] GAPAPI.StringResult InsertNewModuleAfter(string moduleName, string newModuleName);
        [OperationContract] GAPAPI.StringResult AppendNewModule(string newModuleName);
        [OperationContract] GAPAPI.Result DeleteModule(string moduleName);
        /// <summary>
        /// MergeModule and SplitModule each take a sheet number as well as module names:
        /// destinationSheetNumber in the destination, or splitSheetNumber in the module being
        /// split.
        /// </summary>
        [OperationContract] GAPAPI.Result MergeModule(string sourceModuleName, string destinationModuleName, int destinationSheetNumber);
        [OperationContract] GAPAPI.Result SplitModule(string moduleName, string splitModuleName, int splitSheetNumber);
        /// <summary>
        /// On the source side, TransferSheets addresses a run of sheets by start number and a
        /// transferCount rather than an end number; the destination side takes only a sheet number.
        /// </summary>
        [OperationContract] GAPAPI.Result TransferSheets(string sourceModuleName, int sourceSheetNumber, string destinationModuleName, int destinationSheetNumber, int transferCount);
        
        /// <summary>
        /// RenameModule returns a StringResult, so the rename hands a string back rather than only
        /// a Result.
        /// </summary>
        [OperationContract] GAPAPI.StringResult RenameModule(string moduleName, string newName);
	    
        /// <summary>
        /// SetModulePassword, LockModule and UnlockModule form the lock cycle: UnlockModule takes a
        /// password, while LockModule does not.
        /// </summary>
        [OperationContract] GAPAPI.Result SetModulePassword(string moduleName, string password);
        [OperationContract] GAPAPI.Result LockModule(string moduleName);
        [OperationContract] GAPAPI.Result UnlockModule(string moduleName, string password);
        /// <summary>
        /// SetDisallowBuildWhenLocked and GetDisallowBuildWhenLocked form a per-module bool pair.
        /// </summary>
        [OperationContract] GAPAPI.Result SetDisallowBuildWhenLocked(string moduleName, bool disallow);
        [OperationContract] GAPAPI.BooleanResult GetDisallowBuildWhenLocked(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleSheetsAllowViewWhenLocked(string moduleName, bool hidden);

        // Import / Export
        [OperationContract] GAPAPI.Result ImportModule(string fileName);
        /// <summary>
        /// UpdateModulesFromFolder and ExportAllModules work on a folder and return a
        /// ResultArrayResult, which carries an overall Result plus a Result array in Value. A
        /// client reads both the overall Result and the entries of Value.
        /// </summary>
        [OperationContract] GAPAPI.ResultArrayResult UpdateModulesFromFolder(string folderPath, bool xml);
        /// <summary>
        /// ImportModule takes no xml flag, unlike ExportModule.
        /// </summary>
        [OperationContract] GAPAPI.Result ExportModule(string moduleName, string fileName, bool xml);
        [OperationContract] GAPAPI.ResultArrayResult ExportAllModules(string folderPath, bool xml);
        /// <summary>
        /// The Value of the returned ModuleExportSpecResult is a ModuleExportSpec, the type that
        /// ExportModuleBySpec takes and that ExportProject takes as an array. A client can fetch
        /// the default spec for each module, adjust it and pass it back.
        /// </summary>
        [OperationContract] GAPAPI.ModuleExportSpecResult GetDefaultModuleExportSpec(string moduleName);
        [OperationContract] GAPAPI.Result ExportModuleBySpec(string exportFileName, GAPAPI.ModuleExportSpec exportSpec);
        [OperationContract] GAPAPI.Result ExportModuleSheets(string moduleName, string fileName, int startSheetNumber, int exportSheetCount, bool xml);
        [OperationContract] GAPAPI.Result ExportModuleParameterization(string moduleName, string fileName);
        [OperationContract] GAPAPI.Result ImportModuleParameterization(string moduleName, string fileName);
        /// <summary>
        /// ExportProject writes to a single fileName but returns a ResultArrayResult, so it reports
        /// several outcomes in Value alongside the overall Result.
        /// </summary>
        [OperationContract] GAPAPI.ResultArrayResult ExportProject(string fileName, GAPAPI.ModuleExportSpec[] exportSpecs);
        /// <summary>
        /// ExportToDB and ImportFromTblQueryInDB both take a databasePath; the import returns its
        /// own DatabaseImportResult rather than a ResultArrayResult.
        /// </summary>
        [OperationContract] GAPAPI.ResultArrayResult ExportToDB(string databasePath);
        [OperationContract] GAPAPI.DatabaseImportResult ImportFromTblQueryInDB(string databasePath);
        /// <summary>
        /// ImportTunables takes an update flag and returns an ImportTunablesResult.
        /// </summary>
        [OperationContract] GAPAPI.ImportTunablesResult ImportTunables(string fileName, bool update);

        // Build / Diagnostics / Monitoring
        [OperationContract] GAPAPI.CompletenessResult PerformCompletenessCheck();
        /// <summary>
        /// PerformCompletenessCheck, BuildCdrFile, BuildOlcCdrFile and Compile all return a
        /// CompletenessResult, so one reader handles both build and check outcomes. BuildCdrFile
        /// and Compile pass an arguments string, while BuildOlcCdrFile takes none.
        /// </summary>
        [OperationContract] GAPAPI.CompletenessResult BuildCdrFile(string arguments);
        [OperationContract] GAPAPI.CompletenessResult BuildOlcCdrFile();
        [OperationContract] GAPAPI.CompletenessResult Compile(string arguments);
        /// <summary>
        /// GotoLocation takes float coordinates and size, whereas SetBlockLocation and CreateBlock
        /// place blocks with int x and y.
        /// </summary>
        [OperationContract] GAPAPI.Result GotoLocation(string moduleName, int sheetNumber, float x, float y, float width, float height);
        [OperationContract] GAPAPI.Result GotoBlock(string blockName);
	    /// <summary>
	    /// GotoField carries an openBlockProperties flag; OpenBlockProperties takes a blockName and
	    /// a fieldName directly.
	    /// </summary>
	    [OperationContract] GAPAPI.Result GotoField(string fieldName, bool openBlockProperties);
	    [OperationContract] GAPAPI.Result OpenBlockProperties(string blockName, string fieldName);
	    /// <summary>
	    /// IsMonitoring is the only query here. The four StartMonitoring variants share a single
	    /// StopMonitoring.
	    /// </summary>
	    [OperationContract] GAPAPI.BooleanResult IsMonitoring();
	    [OperationContract] GAPAPI.Result StartMonitoring();
	    /// <summary>
	    /// Each monitoring start is its own operation because WCF operation names must be unique.
	    /// The _SOS variant takes a control name, _Servlink takes one IP, and _ServlinkRedundant
	    /// takes two IPs plus a RedundantCPULabel.
	    /// </summary>
	    [OperationContract] GAPAPI.Result StartMonitoring_SOS(string controlName);
	    [OperationContract] GAPAPI.Result StartMonitoring_Servlink(string ip);
	    /// <summary>
	    /// leftRight is a RedundantCPULabel, L or R, passed alongside the left and right IPs.
	    /// </summary>
	    [OperationContract] GAPAPI.Result StartMonitoring_ServlinkRedundant(string leftIp, string rightIP, GAPAPI.RedundantCPULabel leftRight);
        [OperationContract] GAPAPI.Result StopMonitoring();

        // Module Details
        [OperationContract] GAPAPI.PublicationsResult GetModulePublications(string moduleName);
        /// <summary>
        /// The module publication operations mirror the project ones but take a leading moduleName.
        /// </summary>
        [OperationContract] GAPAPI.BooleanResult IsModulePublished(string moduleName);
        [OperationContract] GAPAPI.BooleanResult HasModuleBeenPublished(string moduleName);
        [OperationContract] GAPAPI.StringResult PublishModule(string moduleName, string revision, string approval, string description, bool discardChangeLogOnFirstPublish);
	    [OperationContract] GAPAPI.Result UnPublishModule(string moduleName);

	    /// <summary>
	    /// GetModuleChangeLog returns a single StringResult, unlike the string array from
	    /// GetProjectChangeLog.
	    /// </summary>
	    [OperationContract] GAPAPI.StringResult GetModuleChangeLog(string moduleName);

	    /// <summary>
	    /// Module input and output references come back as string arrays for the whole module;
	    /// GetBlockInputReferences and GetBlockOutputReferences give the same per block.
	    /// </summary>
	    [OperationContract] GAPAPI.StringArrayResult GetModuleInputReferences(string moduleName);
	    [OperationContract] GAPAPI.StringArrayResult GetModuleOutputReferences(string moduleName);

	    [OperationContract] GAPAPI.StringArrayResult GetModuleDefaultedReferenceInputpoints(string moduleName);

        [OperationContract] GAPAPI.ModulePropertiesResult GetModuleProperties(string moduleName);

        /// <summary>
        /// GetNumSheets returns the module's sheet count as an IntegerResult.
        /// </summary>
        [OperationContract] GAPAPI.IntegerResult GetNumSheets(string moduleName);
        /// <summary>
        /// The module cover sheet and title fields repeat the project-level Get/Set pairs with a
        /// leading moduleName.
        /// </summary>
        [OperationContract] GAPAPI.StringResult GetModuleCoverSheetSize(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleCoverSheetSize(string moduleName, string sizeName);
        [OperationContract] GAPAPI.StringResult GetModuleTitle(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleTitle(string moduleName, string title);
        [OperationContract] GAPAPI.StringResult GetModuleCompanyName(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleCompanyName(string moduleName, string companyName);
        [OperationContract] GAPAPI.StringResult GetModuleCompanyInfo(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleCompanyInfo(string moduleName, string companyInfo);
        [OperationContract] GAPAPI.StringResult GetModuleProjectNumber(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleProjectNumber(string moduleName, string projectNumber);
        [OperationContract] GAPAPI.StringResult GetModuleItemNumber(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleItemNumber(string moduleName, string itemNumber);
        [OperationContract] GAPAPI.StringResult GetModuleCodeIdentNo(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleCodeIdentNo(string moduleName, string codeIdentNo);
        [OperationContract] GAPAPI.StringResult GetModuleComments(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleComments(string moduleName, string comments);
        [OperationContract] GAPAPI.StringResult GetModuleCoverSheetNotice(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleCoverSheetNotice(string moduleName, string coverSheetNotice);
        [OperationContract] GAPAPI.StringResult GetModuleSheetNotice(string moduleName);
        [OperationContract] GAPAPI.Result SetModuleSheetNotice(string moduleName, string coverSheetNotice);
        /// <summary>
        /// InsertSheet takes the new sheet's number, size name, category and description at once;
        /// DeleteSheetRange removes count sheets starting at startSheetNumber.
        /// </summary>
        [OperationContract] GAPAPI.Result InsertSheet(string moduleName, int sheetNumber, string sizeName, string sheetCategory, string sheetDescription);
        [OperationContract] GAPAPI.Result DeleteSheet(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.Result DeleteSheetRange(string moduleName, int startSheetNumber, int count);
        /// <summary>
        /// SetSheetNumbers takes an int array of new numbers for the module's sheets in one call,
        /// whereas MoveSheet moves one sheet from sourceSheetNumber to destinationSheetNumber.
        /// </summary>
        [OperationContract] GAPAPI.Result SetSheetNumbers(string moduleName, int[] newSheetNumbers);
        [OperationContract] GAPAPI.Result MoveSheet(string moduleName, int sourceSheetNumber, int destinationSheetNumber);
        /// <summary>
        /// Sheet operations address a sheet by moduleName plus sheetNumber, and each sheet text
        /// field has a Get/Set pair.
        /// </summary>
        [OperationContract] GAPAPI.SheetPropertiesResult GetSheetProperties(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.StringResult GetSheetChangeLog(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.StringResult GetSheetCategory(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.Result SetSheetCategory(string moduleName, int sheetNumber, string category);
        [OperationContract] GAPAPI.StringResult GetSheetDescription(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.Result SetSheetDescription(string moduleName, int sheetNumber, string description);
        [OperationContract] GAPAPI.StringResult GetSheetLongDescription(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.Result SetSheetLongDescription(string moduleName, int sheetNumber, string description);
        [OperationContract] GAPAPI.StringResult GetSheetComments(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.Result SetSheetComments(string moduleName, int sheetNumber, string description);
        [OperationContract] GAPAPI.StringResult GetSheetSize(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.Result SetSheetSize(string moduleName, int sheetNumber, string description);
        [OperationContract] GAPAPI.BooleanResult GetSheetAllowViewWhenLocked(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.Result SetSheetAllowViewWhenLocked(string moduleName, int sheetNumber, bool allowView);

        // Module Parameterization
        [OperationContract] GAPAPI.PublicationsResult GetModuleParameterizationPublications(string moduleName);
        /// <summary>
        /// Parameterization publishing repeats the module publication operations, with the same
        /// arguments and the same result types.
        /// </summary>
        [OperationContract] GAPAPI.BooleanResult IsModuleParameterizationPublished(string moduleName);
        [OperationContract] GAPAPI.BooleanResult HasModuleParameterizationBeenPublished(string moduleName);
        [OperationContract] GAPAPI.StringResult PublishModuleParameterization(string moduleName, string revision, string approval, string description, bool discardChangeLogOnFirstPublish);
	    [OperationContract] GAPAPI.Result UnPublishModuleParameterization(string moduleName);
	    [OperationContract] GAPAPI.StringResult GetModuleParameterizationChangeLog(string moduleName);

        // Block / Field Details
        [OperationContract] GAPAPI.StringArrayResult GetBlockNames();
        /// <summary>
        /// Block names can be listed for the whole project, for one module, or for one sheet of a
        /// module.
        /// </summary>
        [OperationContract] GAPAPI.StringArrayResult GetBlockNamesForModule(string moduleName);
        [OperationContract] GAPAPI.StringArrayResult GetBlockNamesForSheet(string moduleName, int sheetNumber);
        [OperationContract] GAPAPI.StringArrayResult GetBlockInputFields(string blockName);
        [OperationContract] GAPAPI.StringArrayResult GetBlockOutputFields(string blockName);
        [OperationContract] GAPAPI.BlockPropertiesResult GetBlockProperties(string blockName);
        /// <summary>
        /// GetFieldProperties, GetBlockName and GetFieldErrors take a full field name, while the
        /// block-level calls take a blockName.
        /// </summary>
        [OperationContract] GAPAPI.FieldPropertiesResult GetFieldProperties(string fullFieldName);
        [OperationContract] GAPAPI.StringResult GetBlockName(string fullFieldName);
        [OperationContract] GAPAPI.StringArrayResult GetBlockInputValues(string blockName);
        /// <summary>
        /// Errors come back as an ErrorResult at either block or field level.
        /// </summary>
        [OperationContract] GAPAPI.ErrorResult GetBlockErrors(string blockName);
        [OperationContract] GAPAPI.ErrorResult GetFieldErrors(string fullFieldName);

        // Reference Inputs
        [OperationContract] GAPAPI.BooleanResult IsInputField(string fullFieldName);
        /// <summary>
        /// IsReferencingField and GetReferencedFieldName take a full input field name.
        /// GetNumReferencingInputFields and GetReferencingInputFieldNames take a full field name
        /// instead.
        /// </summary>
        [OperationContract] GAPAPI.BooleanResult IsReferencingField(string fullInputFieldName);
        [OperationContract] GAPAPI.StringResult GetReferencedFieldName(string fullInputFieldName);
        [OperationContract] GAPAPI.IntegerResult GetNumReferencingInputFields(string fullFieldName);
        [OperationContract] GAPAPI.StringArrayResult GetReferencingInputFieldNames(string fullFieldName);
        [OperationContract] GAPAPI.StringArrayResult GetBlockInputReferences(string blockName);
        [OperationContract] GAPAPI.StringArrayResult GetBlockOutputReferences(string blockName);
        /// <summary>
        /// GetUnresolvedInputs takes no argument and returns a string array.
        /// </summary>
        [OperationContract] GAPAPI.StringArrayResult GetUnresolvedInputs();

        // Block Details
        [OperationContract] GAPAPI.StringResult GetRategroup(string blockName);
        /// <summary>
        /// From here on, block details are mostly Get/Set pairs keyed by blockName: strings for the
        /// rategroup, literal values and limits, and bools for the Disallow flags.
        /// </summary>
        [OperationContract] GAPAPI.Result SetRategroup(string blockName, string value);
        [OperationContract] GAPAPI.BooleanResult GetDisallowConstant(string blockName);
        [OperationContract] GAPAPI.Result SetDisallowConstant(string blockName, bool disallow);
        [OperationContract] GAPAPI.BooleanResult GetDisallowTunable(string blockName);
        [OperationContract] GAPAPI.Result SetDisallowTunable(string blockName, bool disallow);
        [OperationContract] GAPAPI.BooleanResult GetDisallowReference(string blockName);
        [OperationContract] GAPAPI.Result SetDisallowReference(string blockName, bool disallow);
        [OperationContract] GAPAPI.StringResult GetLiteralValues(string blockName);
        [OperationContract] GAPAPI.Result SetLiteralValues(string blockName, string values);
        /// <summary>
        /// The low and high user limits and the default value are passed as strings, not numbers,
        /// so the client formats numeric values itself.
        /// </summary>
        [OperationContract] GAPAPI.StringResult GetLowUserLimit(string blockName);
        [OperationContract] GAPAPI.Result SetLowUserLimit(string blockName, string value);
        [OperationContract] GAPAPI.StringResult GetHighUserLimit(string blockName);
        [OperationContract] GAPAPI.Result SetHighUserLimit(string blockName, string value);
        [OperationContract] GAPAPI.StringResult GetUserDefaultValue(string blockName);
        [OperationContract] GAPAPI.Result SetUserDefaultValue(string blockName, string value);
        [OperationContract] GAPAPI.StringResult GetExpectedReferenceValue(string blockName);
        [OperationContract] GAPAPI.Result SetExpectedReferenceValue(string blockName, string value);
        [OperationContract] GAPAPI.BooleanResult GetInputParameterizationDisabled(string blockName);
        [OperationContract] GAPAPI.Result SetInputParameterizationDisabled(string blockName, bool value);
        /// <summary>
        /// GetBlockBounds and SetBlockLocation both return a BoundsResult, so setting a location
        /// hands bounds back rather than a plain Result.
        /// </summary>
        [OperationContract] GAPAPI.BoundsResult GetBlockBounds(string blockName);
        [OperationContract] GAPAPI.BoundsResult SetBlockLocation(string blockName, int x, int y);
        [OperationContract] GAPAPI.StringResult GetBlockType(string blockName);
        /// <summary>
        /// GetUniqueBlockType is a separate query from GetBlockType, just as IsCUserBlock is
        /// separate from IsUserBlock.
        /// </summary>
        [OperationContract] GAPAPI.StringResult GetUniqueBlockType(string blockName);
        [OperationContract] GAPAPI.BooleanResult IsUserBlock(string blockName);
        [OperationContract] GAPAPI.BooleanResult IsCUserBlock(string blockName);
	    [OperationContract] GAPAPI.StringResult GetBlockDescription(string blockName);
	    [OperationContract] GAPAPI.Result SetBlockDescription(string blockName, string description);
	    [OperationContract] GAPAPI.StringResult GetBlockGroup(string blockName);
	    [OperationContract] GAPAPI.Result SetBlockGroup(string blockName, string group);
	    [OperationContract] GAPAPI.StringResult GetBlockUsage(string blockName);
	    [OperationContract] GAPAPI.Result SetBlockUsage(string blockName, string usage);
	    [OperationContract] GAPAPI.StringResult GetBlockUnits(string blockName);
	    [OperationContract] GAPAPI.Result SetBlockUnits(string blockName, string units);
	    [OperationContract] GAPAPI.StringResult GetBlockDocumentationStyle(string blockName);
	    [OperationContract] GAPAPI.Result SetBlockDocumentationStyle(string blockName, string style);
	    /// <summary>
	    /// Each Is...Shown query has a matching Show... setter that takes a bool.
	    /// </summary>
	    [OperationContract] GAPAPI.BooleanResult IsBlockDescriptionShown(string blockName);
	    [OperationContract] GAPAPI.Result ShowBlockDescription(string blockName, bool show);
	    [OperationContract] GAPAPI.BooleanResult IsBlockGroupShown(string blockName);
	    [OperationContract] GAPAPI.Result ShowBlockGroup(string blockName, bool show);
	    [OperationContract] GAPAPI.BooleanResult IsBlockUsageShown(string blockName);
	    [OperationContract] GAPAPI.Result ShowBlockUsage(string blockName, bool show);
	    [OperationContract] GAPAPI.BooleanResult IsBlockUnitsShown(string blockName);
	    [OperationContract] GAPAPI.Result ShowBlockUnits(string blockName, bool show);
	    [OperationContract] GAPAPI.BooleanResult GetSuppressInputEncapsulationWarnings(string blockName);
	    [OperationContract] GAPAPI.Result SetSuppressInputEncapsulationWarnings(string blockName, bool value);
	    [OperationContract] GAPAPI.BooleanResult GetSuppressOutputEncapsulationWarnings(string blockName);
	    [OperationContract] GAPAPI.Result SetSuppressOutputEncapsulationWarnings(string blockName, bool value);
	    [OperationContract] GAPAPI.BooleanResult IsSpecialShape(string blockName);
	    [OperationContract] GAPAPI.Result SetSpecialShape(string blockName, bool special);
	    /// <summary>
	    /// SupportsMinimumWidth is a separate bool query; GetMinimumWidth, GetWidth and
	    /// SetMinimumWidth work on int widths.
	    /// </summary>
	    [OperationContract] GAPAPI.BooleanResult SupportsMinimumWidth(string blockName);
	    [OperationContract] GAPAPI.IntegerResult GetMinimumWidth(string blockName);
	    [OperationContract] GAPAPI.IntegerResult GetWidth(string blockName);
        [OperationContract] GAPAPI.Result SetMinimumWidth(string blockName, int value);

        /// <summary>
        /// CreateBlock takes a blockType, the new name, and a position given as module, sheet and
        /// int x and y.
        /// </summary>
        [OperationContract] GAPAPI.Result CreateBlock(string blockType, string blockName, string moduleName, int sheetNumber, int x, int y);
        [OperationContract] GAPAPI.Result RenameBlock(string blockName, string newBlockName);
        [OperationContract] GAPAPI.Result DeleteBlock(string blockName);
        /// <summary>
        /// ConvertBlock takes a conversionMappingFileName along with the new block type.
        /// </summary>
        [OperationContract] GAPAPI.Result ConvertBlock(string blockName, string newBlockType, string conversionMappingFileName);

        [OperationContract] GAPAPI.Result OLCUnlockBlock(string blockName);
        /// <summary>
        /// SetOLCMode switches on a bool, while OLCUnlockBlock acts on a single block.
        /// </summary>
        [OperationContract] GAPAPI.Result SetOLCMode(bool on);

        /// <summary>
        /// GetMinRepeats and GetMaxRepeats take a blockType. GetNumRepeats, InsertRepeats and
        /// DeleteRepeats take a blockName plus a repeatGroupRepeatNumber.
        /// </summary>
        [OperationContract] GAPAPI.IntegerResult GetMinRepeats(string blockType, string repeatGroupName);
        [OperationContract] GAPAPI.IntegerResult GetMaxRepeats(string blockType, string repeatGroupName);
        [OperationContract] GAPAPI.IntegerResult GetNumRepeats(string blockName, string repeatGroupName, int repeatGroupRepeatNumber);
        /// <summary>
        /// InsertRepeats places insertCount repeats at insertRepeatNumber and has a forceHidden
        /// flag; DeleteRepeats takes deleteRepeatNumber and deleteCount.
        /// </summary>
        [OperationContract] GAPAPI.Result InsertRepeats(string blockName, string repeatGroupName, int repeatGroupRepeatNumber, int insertRepeatNumber, int insertCount, bool forceHidden);
        [OperationContract] GAPAPI.Result DeleteRepeats(string blockName, string repeatGroupName, int repeatGroupRepeatNumber, int deleteRepeatNumber, int deleteCount);
        [OperationContract] GAPAPI.BooleanResult IsFieldShown(string fullFieldName);
        [OperationContract] GAPAPI.Result ShowField(string fullFieldName, bool show);

        /// <summary>
        /// GetInputValue returns an InputValueResult, while SetInputValue takes a plain string.
        /// </summary>
        [OperationContract] GAPAPI.InputValueResult GetInputValue(string fullInputFieldName);
        [OperationContract] GAPAPI.Result SetInputValue(string fullInputFieldName, string value);
        /// <summary>
        /// CreateLink takes an outputFieldName and a fullInputFieldName.
        /// </summary>
        [OperationContract] GAPAPI.Result CreateLink(string outputFieldName, string fullInputFieldName);
        [OperationContract] GAPAPI.BooleanResult HasInvertBubble(string fullInputFieldName);
        [OperationContract] GAPAPI.Result SetInvertBubble(string fullInputFieldName, bool set);
        [OperationContract] GAPAPI.BooleanResult IsConnectedByLink(string fullFieldName);

        /// <summary>
        /// ChangeLinkIntoReference and ChangeReferenceIntoLink both take the input field;
        /// CanBeChangedIntoLink is the matching bool query.
        /// </summary>
        [OperationContract] GAPAPI.Result ChangeLinkIntoReference(string fullInputFieldName);
        [OperationContract] GAPAPI.BooleanResult CanBeChangedIntoLink(string fullFieldName);
        [OperationContract] GAPAPI.Result ChangeReferenceIntoLink(string fullInputFieldName);

        // Undo / Redo
        [OperationContract] GAPAPI.IntegerResult UndoCount();
        /// <summary>
        /// UndoCount and RedoCount return IntegerResult counts that a client can check before
        /// calling Undo or Redo, neither of which takes an argument.
        /// </summary>
        [OperationContract] GAPAPI.Result Undo();
        [OperationContract] GAPAPI.IntegerResult RedoCount();
        [OperationContract] GAPAPI.Result Redo();

        // Product Selection / Configuration
        [OperationContract] GAPAPI.Result SetProductPath(string path);
        /// <summary>
        /// The product, shared product and template paths each have a setter only.
        /// </summary>
        [OperationContract] GAPAPI.Result SetSharedProductPath(string path);
        [OperationContract] GAPAPI.Result SetTemplatePath(string path);

        // BlockDef
        [OperationContract] GAPAPI.StringArrayResult GetSupportedBlockTypes();
        /// <summary>
        /// GetSupportedBlockTypes and GetRestrictedBlockTypes list block types as string arrays.
        /// </summary>
        [OperationContract] GAPAPI.StringArrayResult GetRestrictedBlockTypes();
        /// <summary>
        /// Definition queries take a blockType rather than a blockName, and the count limits come
        /// back as strings.
        /// </summary>
        [OperationContract] GAPAPI.StringResult GetBlockDef_MinCountLimit(string blockType);
        [OperationContract] GAPAPI.StringResult GetBlockDef_MaxCountLimit(string blockType);
        [OperationContract] GAPAPI.StringArrayResult GetBlockDef_InputFields(string blockType);
        [OperationContract] GAPAPI.StringArrayResult GetBlockDef_OutputFields(string blockType);
        [OperationContract] GAPAPI.StringArrayResult GetBlockDef_RepeatGroups(string blockType);
        /// <summary>
        /// Repeat group definition queries take a blockType plus a repeatGroupName.
        /// </summary>
        [OperationContract] GAPAPI.StringArrayResult GetRepeatGroupDef_InputFields(string blockType, string repeatGroupName);
        [OperationContract] GAPAPI.StringArrayResult GetRepeatGroupDef_OutputFields(string blockType, string repeatGroupName);
        [OperationContract] GAPAPI.StringArrayResult GetRepeatGroupDef_NestedRepeatGroups(string blockType, string repeatGroupName);
        [OperationContract] GAPAPI.StringArrayResult GetBlockDef_RategroupList(string blockType);
        /// <summary>
        /// Input field definition queries take a blockType plus a fieldDefName; the limits and
        /// default come back as strings, and the allowed values as a string array.
        /// </summary>
        [OperationContract] GAPAPI.StringResult GetInputFieldDef_LowValueLimit(string blockType, string fieldDefName);
        [OperationContract] GAPAPI.StringResult GetInputFieldDef_HighValueLimit(string blockType, string fieldDefName);
        [OperationContract] GAPAPI.StringResult GetInputFieldDef_DefaultValue(string blockType, string fieldDefName);
        [OperationContract] GAPAPI.StringArrayResult GetInputFieldDef_AllowedValues(string blockType, string fieldDefName);
    }
}
