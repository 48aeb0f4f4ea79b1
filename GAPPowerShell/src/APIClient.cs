/*
 * Gives typed access to operations of the IAPI service contract at an endpoint whose URI API.Uri
 * derives from a given process's id. The constructor builds one ChannelFactory. Each operation
 * method then passes a lambda to InvokeWCF, which opens a fresh channel through
 * CreateClientChannel, makes the single call and disposes the channel. Exceptions raised while
 * creating, using or disposing that channel come back as a result of the operation's own type,
 * carrying ResultCode.InvokeError and a message. The message-size and timeout settings are shared
 * by all calls: a size change rebuilds the factory, while a timeout change applies from the next
 * channel on.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using GAPAPI;

namespace GAPPowerShell
{
    /// <summary>
    /// An instance stays bound to the one process given at construction. The process and its URI
    /// are readonly, and only the factory and the two settings change afterwards.
    /// </summary>
    public class APIClient
    {
        /// <summary>
        /// Kept so that every channel creation can first check HasExited. GetProcess hands it back
        /// unchanged.
        /// </summary>
        private readonly Process _process;
        /// <summary>
        /// Computed once in the constructor from the process id. It is the endpoint address of
        /// every factory built here and the text quoted in the exited-process error.
        /// </summary>
        private readonly string _uri;
        /// <summary>
        /// Not readonly because SetMaxReceivedMessageSize replaces it. Channels come from whichever
        /// factory is current when CreateClientChannel runs, and DisconnectClient aborts only the
        /// current one.
        /// </summary>
        private ChannelFactory<IAPI> _channelFactory;
        /// <summary>
        /// Fallback passed to API.Binding when no positive size has been set; 4194304 is 4 × 1024 ×
        /// 1024.
        /// </summary>
        private const long DEFAULT_MAXRECEIVEDMESSAGESIZE = 4194304;
        /// <summary>
        /// Fallback operation timeout in seconds, since CreateClientChannel converts it with
        /// TimeSpan.FromSeconds: 600 gives each call ten minutes.
        /// </summary>
        private const int DEFAULT_OPERATIONTIMEOUT = 600;
        /// <summary>
        /// Both settings start at their defaults. Each setter maps zero or negative input back to
        /// the default, so the stored values stay positive.
        /// </summary>
        private long _maxReceivedMessageSize = DEFAULT_MAXRECEIVEDMESSAGESIZE;
        private int _operationTimeout = DEFAULT_OPERATIONTIMEOUT;

        /// <summary>
        /// Reads process.Id straight away, so a null process fails here with an exception rather
        /// than later as a result object. Building the factory creates no channel; nothing is sent
        /// until the first operation call.
        /// </summary>
        public APIClient(Process process)
        {
            _process = process;
            _uri = API.Uri(process.Id);
            CreateChannelFactory();
        }

        /// <summary>
        /// The size limit goes into the binding when the factory is built, so changing it means
        /// building a new factory. The constructor and SetMaxReceivedMessageSize are the only
        /// callers.
        /// </summary>
        private void CreateChannelFactory() => _channelFactory = new ChannelFactory<IAPI>(API.Binding(_maxReceivedMessageSize), new EndpointAddress(_uri));

        /// <summary>
        /// InvokeWCF calls this once per operation, so every call gets a channel of its own, with
        /// the timeout that is current at that moment.
        /// </summary>
        private IClientChannel CreateClientChannel()
        {
            // Checks the process before touching WCF, so a dead host fails fast with a plain
            // Exception. InvokeWCF then reports just this message, with no type name appended,
            // because its type is exactly Exception.
            if (_process.HasExited) throw new Exception($"Process for '{_uri}' has exited");
            // The proxy from CreateChannel also implements IClientChannel. That lets the timeout
            // be set here and the channel be disposed by InvokeWCF's using block.
            var result = _channelFactory.CreateChannel() as IClientChannel;
            // Read on every creation, so SetOperationTimeout needs no factory rebuild. With the
            // default 600 this is TimeSpan.FromSeconds(600), ten minutes for the call.
            result.OperationTimeout = TimeSpan.FromSeconds(_operationTimeout);
            return result;
        }

        /// <summary>
        /// Each read of these properties makes a remote call through InvokeWCF. A failure shows up
        /// in the returned StringResult rather than as an exception.
        /// </summary>
        public StringResult ProjectFileName => GetProjectFileName();
        public StringResult Alias => GetAlias();
        public string Uri => _uri;
        /// <summary>
        /// Aborting closes the factory at once, so later calls fail in CreateChannel and come back
        /// as InvokeError results. This lasts until SetMaxReceivedMessageSize builds a fresh
        /// factory.
        /// </summary>
        public void DisconnectClient() => _channelFactory.Abort();
        /// <summary>
        /// GetProcess and the two getters below return stored state without any remote call.
        /// </summary>
        public Process GetProcess() => _process;
        public long GetMaxReceivedMessageSize() => _maxReceivedMessageSize;
        /// <summary>
        /// Zero or a negative value restores the default: SetMaxReceivedMessageSize(-5) stores
        /// 4194304, while 8388608 is kept as given. The factory is rebuilt on every call, even when
        /// the value is unchanged. A rebuild also replaces a factory aborted by DisconnectClient.
        /// </summary>
        public void SetMaxReceivedMessageSize(long maxReceivedMessageSize = 0) { _maxReceivedMessageSize = (maxReceivedMessageSize > 0) ? maxReceivedMessageSize : DEFAULT_MAXRECEIVEDMESSAGESIZE; CreateChannelFactory(); }
        public int GetOperationTimeout() => _operationTimeout;
        /// <summary>
        /// Same rule as the size setter: SetOperationTimeout(0) stores 600 and
        /// SetOperationTimeout(30) stores 30. Nothing is rebuilt, since the value is applied as
        /// each new channel is created.
        /// </summary>
        public void SetOperationTimeout(int operationTimeout = 0) => _operationTimeout = (operationTimeout > 0) ? operationTimeout : DEFAULT_OPERATIONTIMEOUT;

        /// <summary>
        /// Runs one operation on its own channel and turns any failure into a result of the
        /// caller's type instead of an exception. The inner catch records a failure of the call
        /// itself before the channel is disposed. The outer catch sees failures of channel creation
        /// and of disposal. If the call fails and disposing the channel then throws too, the outer
        /// catch keeps the first exception, because the variable is already set. The reported
        /// message therefore names the original cause, not the disposal error.
        /// </summary>
        private T InvokeWCF<T>(Func<IAPI, T> executeAPI, Func<Result, T> createExceptionResult)
        {
            Exception exception = null;
            try
            {
                using (var ch = CreateClientChannel())
                {
                    try
                    {
                        // On success the return leaves through the using block, so the channel is
                        // disposed before the value reaches the caller. If that disposal throws,
                        // the value is dropped and an InvokeError result is returned instead.
                        return executeAPI(ch as IAPI);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                }
            }
            catch (Exception ex)
            {
                // The variable is still null here only when channel creation or disposal failed
                // without an earlier call failure.
                if (exception == null) exception = ex;
            }
            // Reached only after a catch, so the variable is set. A plain System.Exception, such
            // as the exited-process error, reports its message alone. Any derived type appends its
            // full name; a call that outruns OperationTimeout, for example, gives its message
            // followed by [System.TimeoutException].
            var exceptionType = exception.GetType();
            var message = exceptionType.Equals(typeof(Exception)) ? exception.Message : $"{exception.Message} [{exceptionType.FullName}]";
            // The caller-supplied helper wraps this Result in the operation's own result type.
            // Callers therefore test ResultCode the same way whether the service answered or the
            // call never completed.
            return createExceptionResult(new Result { ResultCode = ResultCode.InvokeError, Details = message });
        }

        /// <summary>
        /// True only when Ping comes back with ResultCode.Success. An exited process, an
        /// unreachable endpoint or any other code from the service all give false.
        /// </summary>
        public bool TryPing() => (Ping().ResultCode == ResultCode.Success);

        /// <summary>
        /// Identity, for operations whose return type is Result itself. This and the helpers below
        /// are passed as method groups to InvokeWCF and run only on failure.
        /// </summary>
        private static Result Result(Result r) => r;
        /// <summary>
        /// Each helper sets only the Result member of its wrapper type and leaves every other
        /// member at the type's default. On failure, callers should read ResultCode before touching
        /// any payload.
        /// </summary>
        private static BooleanResult BooleanResult(Result r) => new BooleanResult { Result = r };
        private static IntegerResult IntegerResult(Result r) => new IntegerResult { Result = r };
        private static BoundsResult BoundsResult(Result r) => new BoundsResult { Result = r };
        private static StringResult StringResult(Result r) => new StringResult { Result = r };
        private static ResultArrayResult ResultArrayResult(Result r) => new ResultArrayResult { Result = r };
        private static StringArrayResult StringArrayResult(Result r) => new StringArrayResult { Result = r };
        private static CompletenessResult CompletenessResult(Result r) => new CompletenessResult { Result = r };
        private static ProjectLoadResult ProjectLoadResult(Result r) => new ProjectLoadResult { Result = r };
        private static ImportTunablesResult ImportTunablesResult(Result r) => new ImportTunablesResult { Result = r };
        private static DatabaseImportResult DatabaseImportResult(Result r) => new DatabaseImportResult { Result = r };
        private static PublicationsResult PublicationsResult(Result r) => new PublicationsResult { Result = r };
        private static TemplatePropertiesResult TemplatePropertiesResult(Result r) => new TemplatePropertiesResult { Result = r };
        private static ProjectPropertiesResult ProjectPropertiesResult(Result r) => new ProjectPropertiesResult { Result = r };
        private static ModulePropertiesResult ModulePropertiesResult(Result r) => new ModulePropertiesResult { Result = r };
        private static SheetPropertiesResult SheetPropertiesResult(Result r) => new SheetPropertiesResult { Result = r };
        private static BlockPropertiesResult BlockPropertiesResult(Result r) => new BlockPropertiesResult { Result = r };
        private static FieldPropertiesResult FieldPropertiesResult(Result r) => new FieldPropertiesResult { Result = r };
        private static InputValueResult InputValueResult(Result r) => new InputValueResult { Result = r };
        private static ModuleExportSpecResult ModuleExportSpecResult(Result r) => new ModuleExportSpecResult { Result = r };
        private static ErrorResult ErrorResult(Result r) => new ErrorResult { Result = r };

        /// <summary>
        /// Every operation method follows this shape. The lambda captures the arguments and
        /// forwards them unchanged to the same-named IAPI operation. The second argument is the
        /// helper whose return type matches the method's; the compiler requires this because both
        /// delegates share the type parameter T.
        /// </summary>
        public Result Ping() => InvokeWCF(ch => ch.Ping(), Result);
        public Result EnableAPILog(string logFileName) => InvokeWCF(ch => ch.EnableAPILog(logFileName), Result);
        public Result DisableAPILog() => InvokeWCF(ch => ch.DisableAPILog(), Result);
        public Result EnableUserEditing() => InvokeWCF(ch => ch.EnableUserEditing(), Result);
        public Result DisableUserEditing() => InvokeWCF(ch => ch.DisableUserEditing(), Result);
        /// <summary>
        /// The account string is forwarded without any check on this side. The outcome is the
        /// Result the service returns, or an InvokeError if the call fails.
        /// </summary>
        public Result EnablePrivilegedAPIFunctions(string account) => InvokeWCF(ch => ch.EnablePrivilegedAPIFunctions(account), Result);
        public Result OLC_ReplaceWithArchivedRevision(int revisionNumber) => InvokeWCF(ch => ch.OLC_ReplaceWithArchivedRevision(revisionNumber), Result);
        public Result SetAlwaysOnTop() => InvokeWCF(ch => ch.SetAlwaysOnTop(), Result);
        public Result ResetAlwaysOnTop() => InvokeWCF(ch => ch.ResetAlwaysOnTop(), Result);
        public Result SetAlias(string alias) => InvokeWCF(ch => ch.SetAlias(alias), Result);
        /// <summary>
        /// Backs the Alias property, so both paths make the same remote call.
        /// </summary>
        public StringResult GetAlias() => InvokeWCF(ch => ch.GetAlias(), StringResult);
        public Result CloseDialogs() => InvokeWCF(ch => ch.CloseDialogs(), Result);
        /// <summary>
        /// Calls the Close operation of the remote service and leaves the local channel factory
        /// alone; DisconnectClient is the local counterpart.
        /// </summary>
        public Result Close() => InvokeWCF(ch => ch.Close(), Result);

        public ProjectPropertiesResult GetProjectProperties() => InvokeWCF(ch => ch.GetProjectProperties(), ProjectPropertiesResult);
        /// <summary>
        /// Backs the ProjectFileName property.
        /// </summary>
        public StringResult GetProjectFileName() => InvokeWCF(ch => ch.GetProjectFileName(), StringResult);
        /// <summary>
        /// Returns a StringArrayResult, unlike the module and sheet change-log queries further
        /// down, which return a single StringResult.
        /// </summary>
        public StringArrayResult GetProjectChangeLog() => InvokeWCF(ch => ch.GetProjectChangeLog(), StringArrayResult);
        public PublicationsResult GetProjectPublications() => InvokeWCF(ch => ch.GetProjectPublications(), PublicationsResult);
        /// <summary>
        /// Two separate remote queries returning BooleanResult; as with any wrapper, check
        /// ResultCode before reading the boolean.
        /// </summary>
        public BooleanResult IsProjectPublished() => InvokeWCF(ch => ch.IsProjectPublished(), BooleanResult);
        public BooleanResult HasProjectBeenPublished() => InvokeWCF(ch => ch.HasProjectBeenPublished(), BooleanResult);
        /// <summary>
        /// Publishing returns a StringResult while unpublishing returns a plain Result. The four
        /// publish arguments are forwarded in this order, without checks here.
        /// </summary>
        public StringResult PublishProject(string revision, string approval, string description, bool discardChangeLogOnFirstPublish) => InvokeWCF(ch => ch.PublishProject(revision, approval, description, discardChangeLogOnFirstPublish), StringResult);
        public Result UnPublishProject() => InvokeWCF(ch => ch.UnPublishProject(), Result);
        public StringResult GetCoderExecutablePath() => InvokeWCF(ch => ch.GetCoderExecutablePath(), StringResult);
        public StringResult GetNetsimCoderExecutablePath() => InvokeWCF(ch => ch.GetNetsimCoderExecutablePath(), StringResult);
        public StringResult GetCdrFileSpec() => InvokeWCF(ch => ch.GetCdrFileSpec(), StringResult);
        public Result SetCdrFileSpec(string fileSpec) => InvokeWCF(ch => ch.SetCdrFileSpec(fileSpec), Result);
        public StringResult GetCdrFilePath() => InvokeWCF(ch => ch.GetCdrFilePath(), StringResult);
        public TemplatePropertiesResult GetTemplateProperties() => InvokeWCF(ch => ch.GetTemplateProperties(), TemplatePropertiesResult);
        public StringArrayResult GetAllTemplateBlockTypes(bool includeRestrictedBlockTypes) => InvokeWCF(ch => ch.GetAllTemplateBlockTypes(includeRestrictedBlockTypes), StringArrayResult);
        public StringArrayResult GetModuleNames() => InvokeWCF(ch => ch.GetModuleNames(), StringArrayResult);
        /// <summary>
        /// Module groups are addressed either by an integer root item number or, in the At and
        /// Containing variants, by a module name. Both forms are sent as given.
        /// </summary>
        public StringArrayResult GetModuleGroupItemNames(int rootItemNumber) => InvokeWCF(ch => ch.GetModuleGroupItemNames(rootItemNumber), StringArrayResult);
        public StringArrayResult GetModuleGroupPaths() => InvokeWCF(ch => ch.GetModuleGroupPaths(), StringArrayResult);
        public Result SetModuleGroupPaths(string[] moduleGroupPaths) => InvokeWCF(ch => ch.SetModuleGroupPaths(moduleGroupPaths), Result);
        public Result CreateModuleGroup(int rootItemNumber, string groupName, string[] moduleNames) => InvokeWCF(ch => ch.CreateModuleGroup(rootItemNumber, groupName, moduleNames), Result);
        public Result CreateModuleGroupAt(string moduleName, string groupName, string[] moduleNames) => InvokeWCF(ch => ch.CreateModuleGroupAt(moduleName, groupName, moduleNames), Result);
        public Result RenameModuleGroup(int rootItemNumber, string newName) => InvokeWCF(ch => ch.RenameModuleGroup(rootItemNumber, newName), Result);
        public Result RenameModuleGroupContaining(string moduleName, string newName) => InvokeWCF(ch => ch.RenameModuleGroupContaining(moduleName, newName), Result);
        public Result DissolveModuleGroup(int rootItemNumber) => InvokeWCF(ch => ch.DissolveModuleGroup(rootItemNumber), Result);
        public Result DissolveModuleGroupContaining(string moduleName) => InvokeWCF(ch => ch.DissolveModuleGroupContaining(moduleName), Result);

        public Result OpenProject(string fileName) => InvokeWCF(ch => ch.OpenProject(fileName), Result);
        /// <summary>
        /// Unlike OpenProject, this returns a ProjectLoadResult, and its failure wrapper is the
        /// ProjectLoadResult helper.
        /// </summary>
        public ProjectLoadResult CoerceConvertProject(string fileName, string templateFileName) => InvokeWCF(ch => ch.CoerceConvertProject(fileName, templateFileName), ProjectLoadResult);
        /// <summary>
        /// The optional comments default to null and are sent as null; the same holds for
        /// SaveProjectAs.
        /// </summary>
        public Result SaveProject(string saveComments = null) => InvokeWCF(ch => ch.SaveProject(saveComments), Result);
        public Result SaveProjectAs(string fileName, string saveComments = null) => InvokeWCF(ch => ch.SaveProjectAs(fileName, saveComments), Result);
        public BooleanResult GetExternalMode() => InvokeWCF(ch => ch.GetExternalMode(), BooleanResult);
        public Result SetExternalMode(bool set) => InvokeWCF(ch => ch.SetExternalMode(set), Result);
        /// <summary>
        /// The project title-block fields below come in Get/Set pairs. Getters return StringResult,
        /// setters a plain Result, and each value travels as a string.
        /// </summary>
        public StringResult GetProjectCoverSheetSize() => InvokeWCF(ch => ch.GetProjectCoverSheetSize(), StringResult);
        public Result SetProjectCoverSheetSize(string sizeName) => InvokeWCF(ch => ch.SetProjectCoverSheetSize(sizeName), Result);
        public StringResult GetProjectTitle() => InvokeWCF(ch => ch.GetProjectTitle(), StringResult);
        public Result SetProjectTitle(string title) => InvokeWCF(ch => ch.SetProjectTitle(title), Result);
        public StringResult GetProjectCompanyName() => InvokeWCF(ch => ch.GetProjectCompanyName(), StringResult);
        public Result SetProjectCompanyName(string companyName) => InvokeWCF(ch => ch.SetProjectCompanyName(companyName), Result);
        public StringResult GetProjectCompanyInfo() => InvokeWCF(ch => ch.GetProjectCompanyInfo(), StringResult);
        public Result SetProjectCompanyInfo(string companyInfo) => InvokeWCF(ch => ch.SetProjectCompanyInfo(companyInfo), Result);
        public StringResult GetProjectProjectNumber() => InvokeWCF(ch => ch.GetProjectProjectNumber(), StringResult);
        public Result SetProjectProjectNumber(string projectNumber) => InvokeWCF(ch => ch.SetProjectProjectNumber(projectNumber), Result);
        public StringResult GetProjectItemNumber() => InvokeWCF(ch => ch.GetProjectItemNumber(), StringResult);
        public Result SetProjectItemNumber(string itemNumber) => InvokeWCF(ch => ch.SetProjectItemNumber(itemNumber), Result);
        public StringResult GetProjectCodeIdentNo() => InvokeWCF(ch => ch.GetProjectCodeIdentNo(), StringResult);
        public Result SetProjectCodeIdentNo(string codeIdentNo) => InvokeWCF(ch => ch.SetProjectCodeIdentNo(codeIdentNo), Result);
        public StringResult GetProjectComments() => InvokeWCF(ch => ch.GetProjectComments(), StringResult);
        public Result SetProjectComments(string comments) => InvokeWCF(ch => ch.SetProjectComments(comments), Result);
        public StringResult GetProjectCoverSheetNotice() => InvokeWCF(ch => ch.GetProjectCoverSheetNotice(), StringResult);
        public Result SetProjectCoverSheetNotice(string coverSheetNotice) => InvokeWCF(ch => ch.SetProjectCoverSheetNotice(coverSheetNotice), Result);

        /// <summary>
        /// Module insertion methods return a StringResult rather than Result. The position is given
        /// by root item and group module numbers here, by a neighbouring module name in the Before
        /// and After variants, and not at all in AppendNewModule.
        /// </summary>
        public StringResult InsertNewModule(int rootItemNumber, int groupModuleNumber, string newModuleName) => InvokeWCF(ch => ch.InsertNewModule(rootItemNumber, groupModuleNumber, newModuleName), StringResult);
        public StringResult InsertNewModuleBefore(string moduleName, string newModuleName) => InvokeWCF(ch => ch.InsertNewModuleBefore(moduleName, newModuleName), StringResult);
        public StringResult InsertNewModuleAfter(string moduleName, string newModuleName) => InvokeWCF(ch => ch.InsertNewModuleAfter(moduleName, newModuleName), StringResult);
        public StringResult AppendNewModule(string newModuleName) => InvokeWCF(ch => ch.AppendNewModule(newModuleName), StringResult);
        public Result DeleteModule(string moduleName) => InvokeWCF(ch => ch.DeleteModule(moduleName), Result);
        public Result MergeModule(string sourceModuleName, string destinationModuleName, int destinationSheetNumber) => InvokeWCF(ch => ch.MergeModule(sourceModuleName, destinationModuleName, destinationSheetNumber), Result);
        public Result SplitModule(string moduleName, string splitModuleName, int splitSheetNumber) => InvokeWCF(ch => ch.SplitModule(moduleName, splitModuleName, splitSheetNumber), Result);
        /// <summary>
        /// All five numbers are forwarded untouched; no range or count check is made on this side.
        /// </summary>
        public Result TransferSheets(string sourceModuleName, int sourceSheetNumber, string destinationModuleName, int destinationSheetNumber, int transferCount) => InvokeWCF(ch => ch.TransferSheets(sourceModuleName, sourceSheetNumber, destinationModuleName, destinationSheetNumber, transferCount), Result);
        public StringResult RenameModule(string moduleName, string newName) => InvokeWCF(ch => ch.RenameModule(moduleName, newName), StringResult);
        /// <summary>
        /// Passwords go out as plain operation arguments; this class adds nothing to them.
        /// </summary>
        public Result UnlockModule(string moduleName, string password) => InvokeWCF(ch => ch.UnlockModule(moduleName, password), Result);
        public Result SetModulePassword(string moduleName, string password) => InvokeWCF(ch => ch.SetModulePassword(moduleName, password), Result);

        public Result LockModule(string moduleName) => InvokeWCF(ch => ch.LockModule(moduleName), Result);
        public Result SetDisallowBuildWhenLocked(string moduleName, bool disallow) => InvokeWCF(ch => ch.SetDisallowBuildWhenLocked(moduleName, disallow), Result);
        public BooleanResult GetDisallowBuildWhenLocked(string moduleName) => InvokeWCF(ch => ch.GetDisallowBuildWhenLocked(moduleName), BooleanResult);
        public Result SetModuleSheetsAllowViewWhenLocked(string moduleName, bool allowView) => InvokeWCF(ch => ch.SetModuleSheetsAllowViewWhenLocked(moduleName, allowView), Result);

        public Result ImportModule(string fileName) => InvokeWCF(ch => ch.ImportModule(fileName), Result);
        /// <summary>
        /// Batch operations return a ResultArrayResult. On an invoke failure, this class fills in
        /// only its Result member.
        /// </summary>
        public ResultArrayResult UpdateModulesFromFolder(string folderPath, bool xml) => InvokeWCF(ch => ch.UpdateModulesFromFolder(folderPath, xml), ResultArrayResult);
        /// <summary>
        /// xml defaults to false here and in ExportAllModules; ExportModuleSheets and
        /// UpdateModulesFromFolder need it given explicitly.
        /// </summary>
        public Result ExportModule(string moduleName, string fileName, bool xml = false) => InvokeWCF(ch => ch.ExportModule(moduleName, fileName, xml), Result);
        public ResultArrayResult ExportAllModules(string folderPath, bool xml = false) => InvokeWCF(ch => ch.ExportAllModules(folderPath, xml), ResultArrayResult);

        public ModuleExportSpecResult GetDefaultModuleExportSpec(string moduleName) => InvokeWCF(ch => ch.GetDefaultModuleExportSpec(moduleName), ModuleExportSpecResult);
        /// <summary>
        /// The ModuleExportSpec type returned by GetDefaultModuleExportSpec is the type taken here,
        /// and ExportProject takes an array of them. Each spec is serialized by WCF as part of the
        /// request.
        /// </summary>
        public Result ExportModuleBySpec(string exportFileName, ModuleExportSpec exportSpec) => InvokeWCF(ch => ch.ExportModuleBySpec(exportFileName, exportSpec), Result);
        public Result ExportModuleSheets(string moduleName, string fileName, int startSheetNumber, int exportSheetCount, bool xml) => InvokeWCF(ch => ch.ExportModuleSheets(moduleName, fileName, startSheetNumber, exportSheetCount, xml), Result);
        public Result ExportModuleParameterization(string moduleName, string fileName) => InvokeWCF(ch => ch.ExportModuleParameterization(moduleName, fileName), Result);
        public Result ImportModuleParameterization(string moduleName, string fileName) => InvokeWCF(ch => ch.ImportModuleParameterization(moduleName, fileName), Result);
        public ResultArrayResult ExportProject(string fileName, ModuleExportSpec[] exportSpecs) => InvokeWCF(ch => ch.ExportProject(fileName, exportSpecs), ResultArrayResult);
        public ResultArrayResult ExportToDB(string databasePath) => InvokeWCF(ch => ch.ExportToDB(databasePath), ResultArrayResult);
        public DatabaseImportResult ImportFromTblQueryInDB(string databasePath) => InvokeWCF(ch => ch.ImportFromTblQueryInDB(databasePath), DatabaseImportResult);
        public ImportTunablesResult ImportTunables(string fileName, bool update) => InvokeWCF(ch => ch.ImportTunables(fileName, update), ImportTunablesResult);

        /// <summary>
        /// Build and check operations are still bounded by the channel's OperationTimeout. One that
        /// runs past the current setting comes back as an InvokeError result, so
        /// SetOperationTimeout can be raised before calling.
        /// </summary>
        public CompletenessResult PerformCompletenessCheck() => InvokeWCF(ch => ch.PerformCompletenessCheck(), CompletenessResult);
        public CompletenessResult BuildCdrFile(string arguments) => InvokeWCF(ch => ch.BuildCdrFile(arguments), CompletenessResult);
        public CompletenessResult BuildOlcCdrFile() => InvokeWCF(ch => ch.BuildOlcCdrFile(), CompletenessResult);
        public CompletenessResult Compile(string arguments) => InvokeWCF(ch => ch.Compile(arguments), CompletenessResult);

        /// <summary>
        /// The location and size are forwarded as floats exactly as given, unlike the integer
        /// positions used by the block methods.
        /// </summary>
        public Result GotoLocation(string moduleName, int sheetNumber, float x, float y, float width, float height) => InvokeWCF(ch => ch.GotoLocation(moduleName, sheetNumber, x, y, width, height), Result);
        public Result GotoBlock(string blockName) => InvokeWCF(ch => ch.GotoBlock(blockName), Result);
        public Result GotoField(string fieldName, bool openBlockProperties) => InvokeWCF(ch => ch.GotoField(fieldName, openBlockProperties), Result);
        public Result OpenBlockProperties(string blockName, string fieldName) => InvokeWCF(ch => ch.OpenBlockProperties(blockName, fieldName), Result);
        /// <summary>
        /// Monitoring has one start method per connection kind, while StopMonitoring takes no
        /// arguments whichever start method was used.
        /// </summary>
        public BooleanResult IsMonitoring() => InvokeWCF(ch => ch.IsMonitoring(), BooleanResult);
        public Result StartMonitoring() => InvokeWCF(ch => ch.StartMonitoring(), Result);
        public Result StartMonitoring_SOS(string controlName) => InvokeWCF(ch => ch.StartMonitoring_SOS(controlName), Result);
        public Result StartMonitoring_Servlink(string ip) => InvokeWCF(ch => ch.StartMonitoring_Servlink(ip), Result);
        /// <summary>
        /// Both addresses and the RedundantCPULabel value go out unchanged; no address format is
        /// checked here.
        /// </summary>
        public Result StartMonitoring_ServlinkRedundant(string leftIP, string rightIP, RedundantCPULabel leftRight) => InvokeWCF(ch => ch.StartMonitoring_ServlinkRedundant(leftIP, rightIP, leftRight), Result);
        public Result StopMonitoring() => InvokeWCF(ch => ch.StopMonitoring(), Result);

        /// <summary>
        /// Module publication methods mirror the project ones but take the module name first.
        /// </summary>
        public PublicationsResult GetModulePublications(string moduleName) => InvokeWCF(ch => ch.GetModulePublications(moduleName), PublicationsResult);
        public BooleanResult IsModulePublished(string moduleName) => InvokeWCF(ch => ch.IsModulePublished(moduleName), BooleanResult);
        public BooleanResult HasModuleBeenPublished(string moduleName) => InvokeWCF(ch => ch.HasModuleBeenPublished(moduleName), BooleanResult);
        public StringResult PublishModule(string moduleName, string revision, string approval, string description, bool discardChangeLogOnFirstPublish) => InvokeWCF(ch => ch.PublishModule(moduleName, revision, approval, description, discardChangeLogOnFirstPublish), StringResult);
        public Result UnPublishModule(string moduleName) => InvokeWCF(ch => ch.UnPublishModule(moduleName), Result);
        /// <summary>
        /// Returns a single StringResult, unlike GetProjectChangeLog, which returns a
        /// StringArrayResult.
        /// </summary>
        public StringResult GetModuleChangeLog(string moduleName) => InvokeWCF(ch => ch.GetModuleChangeLog(moduleName), StringResult);
        public StringArrayResult GetModuleInputReferences(string moduleName) => InvokeWCF(ch => ch.GetModuleInputReferences(moduleName), StringArrayResult);
        public StringArrayResult GetModuleOutputReferences(string moduleName) => InvokeWCF(ch => ch.GetModuleOutputReferences(moduleName), StringArrayResult);
        public StringArrayResult GetModuleDefaultedReferenceInputpoints(string moduleName) => InvokeWCF(ch => ch.GetModuleDefaultedReferenceInputpoints(moduleName), StringArrayResult);

        /// <summary>
        /// The module title-block pairs below follow the project ones, with the module name added
        /// as the first argument.
        /// </summary>
        public ModulePropertiesResult GetModuleProperties(string moduleName) => InvokeWCF(ch => ch.GetModuleProperties(moduleName), ModulePropertiesResult);
        public IntegerResult GetNumSheets(string moduleName) => InvokeWCF(ch => ch.GetNumSheets(moduleName), IntegerResult);
        public StringResult GetModuleCoverSheetSize(string moduleName) => InvokeWCF(ch => ch.GetModuleCoverSheetSize(moduleName), StringResult);
        public Result SetModuleCoverSheetSize(string moduleName, string sizeName) => InvokeWCF(ch => ch.SetModuleCoverSheetSize(moduleName, sizeName), Result);
        public StringResult GetModuleTitle(string moduleName) => InvokeWCF(ch => ch.GetModuleTitle(moduleName), StringResult);
        public Result SetModuleTitle(string moduleName, string sizeName) => InvokeWCF(ch => ch.SetModuleTitle(moduleName, sizeName), Result);
        public StringResult GetModuleCompanyName(string moduleName) => InvokeWCF(ch => ch.GetModuleCompanyName(moduleName), StringResult);
        public Result SetModuleCompanyName(string moduleName, string companyName) => InvokeWCF(ch => ch.SetModuleCompanyName(moduleName, companyName), Result);
        public StringResult GetModuleCompanyInfo(string moduleName) => InvokeWCF(ch => ch.GetModuleCompanyInfo(moduleName), StringResult);
        public Result SetModuleCompanyInfo(string moduleName, string companyInfo) => InvokeWCF(ch => ch.SetModuleCompanyInfo(moduleName, companyInfo), Result);
        public StringResult GetModuleProjectNumber(string moduleName) => InvokeWCF(ch => ch.GetModuleProjectNumber(moduleName), StringResult);
        public Result SetModuleProjectNumber(string moduleName, string projectNumber) => InvokeWCF(ch => ch.SetModuleProjectNumber(moduleName, projectNumber), Result);
        public StringResult GetModuleItemNumber(string moduleName) => InvokeWCF(ch => ch.GetModuleItemNumber(moduleName), StringResult);
        public Result SetModuleItemNumber(string moduleName, string itemNumber) => InvokeWCF(ch => ch.SetModuleItemNumber(moduleName, itemNumber), Result);
        public StringResult GetModuleCodeIdentNo(string moduleName) => InvokeWCF(ch => ch.GetModuleCodeIdentNo(moduleName), StringResult);
        public Result SetModuleCodeIdentNo(string moduleName, string codeIdentNo) => InvokeWCF(ch => ch.SetModuleCodeIdentNo(moduleName, codeIdentNo), Result);
        public StringResult GetModuleComments(string moduleName) => InvokeWCF(ch => ch.GetModuleComments(moduleName), StringResult);
        public Result SetModuleComments(string moduleName, string comments) => InvokeWCF(ch => ch.SetModuleComments(moduleName, comments), Result);
        public StringResult GetModuleCoverSheetNotice(string moduleName) => InvokeWCF(ch => ch.GetModuleCoverSheetNotice(moduleName), StringResult);
        public Result SetModuleCoverSheetNotice(string moduleName, string coverSheetNotice) => InvokeWCF(ch => ch.SetModuleCoverSheetNotice(moduleName, coverSheetNotice), Result);
        public StringResult GetModuleSheetNotice(string moduleName) => InvokeWCF(ch => ch.GetModuleSheetNotice(moduleName), StringResult);
        public Result SetModuleSheetNotice(string moduleName, string sheetNotice) => InvokeWCF(ch => ch.SetModuleSheetNotice(moduleName, sheetNotice), Result);

        /// <summary>
        /// Sheets are addressed by module name plus sheet number. Counts and sheet numbers are
        /// passed through without validation here.
        /// </summary>
        public Result InsertSheet(string moduleName, int sheetNumber, string sizeName, string sheetCategory, string sheetDescription) => InvokeWCF(ch => ch.InsertSheet(moduleName, sheetNumber, sizeName, sheetCategory, sheetDescription), Result);
        public Result DeleteSheet(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.DeleteSheet(moduleName, sheetNumber), Result);
        public Result DeleteSheetRange(string moduleName, int startSheetNumber, int count) => InvokeWCF(ch => ch.DeleteSheetRange(moduleName, startSheetNumber, count), Result);
        /// <summary>
        /// The whole array is sent in one request.
        /// </summary>
        public Result SetSheetNumbers(string moduleName, int[] newSheetNumbers) => InvokeWCF(ch => ch.SetSheetNumbers(moduleName, newSheetNumbers), Result);
        public Result MoveSheet(string moduleName, int sourceSheetNumber, int destinationSheetNumber) => InvokeWCF(ch => ch.MoveSheet(moduleName, sourceSheetNumber, destinationSheetNumber), Result);

        /// <summary>
        /// The sheet property pairs below return StringResult or BooleanResult from getters and a
        /// plain Result from setters.
        /// </summary>
        public SheetPropertiesResult GetSheetProperties(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.GetSheetProperties(moduleName, sheetNumber), SheetPropertiesResult);
        public StringResult GetSheetChangeLog(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.GetSheetChangeLog(moduleName, sheetNumber), StringResult);
        public StringResult GetSheetCategory(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.GetSheetCategory(moduleName, sheetNumber), StringResult);
        public Result SetSheetCategory(string moduleName, int sheetNumber, string category) => InvokeWCF(ch => ch.SetSheetCategory(moduleName, sheetNumber, category), Result);
        public StringResult GetSheetDescription(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.GetSheetDescription(moduleName, sheetNumber), StringResult);
        public Result SetSheetDescription(string moduleName, int sheetNumber, string description) => InvokeWCF(ch => ch.SetSheetDescription(moduleName, sheetNumber, description), Result);
        public StringResult GetSheetLongDescription(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.GetSheetLongDescription(moduleName, sheetNumber), StringResult);
        public Result SetSheetLongDescription(string moduleName, int sheetNumber, string description) => InvokeWCF(ch => ch.SetSheetLongDescription(moduleName, sheetNumber, description), Result);
        public StringResult GetSheetComments(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.GetSheetComments(moduleName, sheetNumber), StringResult);
        public Result SetSheetComments(string moduleName, int sheetNumber, string description) => InvokeWCF(ch => ch.SetSheetComments(moduleName, sheetNumber, description), Result);
        public StringResult GetSheetSize(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.GetSheetSize(moduleName, sheetNumber), StringResult);
        public Result SetSheetSize(string moduleName, int sheetNumber, string sizeName) => InvokeWCF(ch => ch.SetSheetSize(moduleName, sheetNumber, sizeName), Result);
        public BooleanResult GetSheetAllowViewWhenLocked(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.GetSheetAllowViewWhenLocked(moduleName, sheetNumber), BooleanResult);
        public Result SetSheetAllowViewWhenLocked(string moduleName, int sheetNumber, bool allowView) => InvokeWCF(ch => ch.SetSheetAllowViewWhenLocked(moduleName, sheetNumber, allowView), Result);

        /// <summary>
        /// Parameterization publication follows the same pattern as module publication, keyed by
        /// module name.
        /// </summary>
        public PublicationsResult GetModuleParameterizationPublications(string moduleName) => InvokeWCF(ch => ch.GetModuleParameterizationPublications(moduleName), PublicationsResult);
        public BooleanResult IsModuleParameterizationPublished(string moduleName) => InvokeWCF(ch => ch.IsModuleParameterizationPublished(moduleName), BooleanResult);
        public BooleanResult HasModuleParameterizationBeenPublished(string moduleName) => InvokeWCF(ch => ch.HasModuleParameterizationBeenPublished(moduleName), BooleanResult);
        public StringResult PublishModuleParameterization(string moduleName, string revision, string approval, string description, bool discardChangeLogOnFirstPublish) => InvokeWCF(ch => ch.PublishModuleParameterization(moduleName, revision, approval, description, discardChangeLogOnFirstPublish), StringResult);
        public Result UnPublishModuleParameterization(string moduleName) => InvokeWCF(ch => ch.UnPublishModuleParameterization(moduleName), Result);
        public StringResult GetModuleParameterizationChangeLog(string moduleName) => InvokeWCF(ch => ch.GetModuleParameterizationChangeLog(moduleName), StringResult);

        /// <summary>
        /// Block names can be listed for the whole project, for one module or for one sheet; all
        /// three return StringArrayResult.
        /// </summary>
        public StringArrayResult GetBlockNames() => InvokeWCF(ch => ch.GetBlockNames(), StringArrayResult);
        public StringArrayResult GetBlockNamesForModule(string moduleName) => InvokeWCF(ch => ch.GetBlockNamesForModule(moduleName), StringArrayResult);
        public StringArrayResult GetBlockNamesForSheet(string moduleName, int sheetNumber) => InvokeWCF(ch => ch.GetBlockNamesForSheet(moduleName, sheetNumber), StringArrayResult);
        public StringArrayResult GetBlockInputFields(string blockName) => InvokeWCF(ch => ch.GetBlockInputFields(blockName), StringArrayResult);
        public StringArrayResult GetBlockOutputFields(string blockName) => InvokeWCF(ch => ch.GetBlockOutputFields(blockName), StringArrayResult);
        public BlockPropertiesResult GetBlockProperties(string blockName) => InvokeWCF(ch => ch.GetBlockProperties(blockName), BlockPropertiesResult);
        /// <summary>
        /// Field operations take a full field name, and GetBlockName asks the service for the block
        /// that owns one.
        /// </summary>
        public FieldPropertiesResult GetFieldProperties(string fullFieldName) => InvokeWCF(ch => ch.GetFieldProperties(fullFieldName), FieldPropertiesResult);
        public StringResult GetBlockName(string fullFieldName) => InvokeWCF(ch => ch.GetBlockName(fullFieldName), StringResult);
        public StringArrayResult GetBlockInputValues(string blockName) => InvokeWCF(ch => ch.GetBlockInputValues(blockName), StringArrayResult);
        /// <summary>
        /// Error queries return ErrorResult; after a failed invoke, only its Result member is set
        /// here.
        /// </summary>
        public ErrorResult GetBlockErrors(string blockName) => InvokeWCF(ch => ch.GetBlockErrors(blockName), ErrorResult);
        public ErrorResult GetFieldErrors(string fullFieldName) => InvokeWCF(ch => ch.GetFieldErrors(fullFieldName), ErrorResult);
        public BooleanResult IsInputField(string fullFieldName) => InvokeWCF(ch => ch.IsInputField(fullFieldName), BooleanResult);
        public BooleanResult IsReferencingField(string fullInputFieldName) => InvokeWCF(ch => ch.IsReferencingField(fullInputFieldName), BooleanResult);
        public StringResult GetReferencedFieldName(string fullInputFieldName) => InvokeWCF(ch => ch.GetReferencedFieldName(fullInputFieldName), StringResult);
        public IntegerResult GetNumReferencingInputFields(string fullFieldName) => InvokeWCF(ch => ch.GetNumReferencingInputFields(fullFieldName), IntegerResult);
        public StringArrayResult GetReferencingInputFieldNames(string fullFieldName) => InvokeWCF(ch => ch.GetReferencingInputFieldNames(fullFieldName), StringArrayResult);
        public StringArrayResult GetBlockInputReferences(string blockName) => InvokeWCF(ch => ch.GetBlockInputReferences(blockName), StringArrayResult);
        public StringArrayResult GetBlockOutputReferences(string blockName) => InvokeWCF(ch => ch.GetBlockOutputReferences(blockName), StringArrayResult);
        public StringArrayResult GetUnresolvedInputs() => InvokeWCF(ch => ch.GetUnresolvedInputs(), StringArrayResult);
        /// <summary>
        /// The block settings below come in Get/Set pairs. Limits, defaults and literal values
        /// travel as strings in both directions, so no number parsing happens in this class.
        /// </summary>
        public StringResult GetRategroup(string blockName) => InvokeWCF(ch => ch.GetRategroup(blockName), StringResult);
        public Result SetRategroup(string blockName, string value) => InvokeWCF(ch => ch.SetRategroup(blockName, value), Result);
        public BooleanResult GetDisallowConstant(string blockName) => InvokeWCF(ch => ch.GetDisallowConstant(blockName), BooleanResult);
        public Result SetDisallowConstant(string blockName, bool disallow) => InvokeWCF(ch => ch.SetDisallowConstant(blockName, disallow), Result);
        public BooleanResult GetDisallowTunable(string blockName) => InvokeWCF(ch => ch.GetDisallowTunable(blockName), BooleanResult);
        public Result SetDisallowTunable(string blockName, bool disallow) => InvokeWCF(ch => ch.SetDisallowTunable(blockName, disallow), Result);
        public BooleanResult GetDisallowReference(string blockName) => InvokeWCF(ch => ch.GetDisallowReference(blockName), BooleanResult);
        public Result SetDisallowReference(string blockName, bool disallow) => InvokeWCF(ch => ch.SetDisallowReference(blockName, disallow), Result);
        public StringResult GetLiteralValues(string blockName) => InvokeWCF(ch => ch.GetLiteralValues(blockName), StringResult);
        public Result SetLiteralValues(string blockName, string values) => InvokeWCF(ch => ch.SetLiteralValues(blockName, values), Result);
        public StringResult GetLowUserLimit(string blockName) => InvokeWCF(ch => ch.GetLowUserLimit(blockName), StringResult);
        public Result SetLowUserLimit(string blockName, string value) => InvokeWCF(ch => ch.SetLowUserLimit(blockName, value), Result);
        public StringResult GetHighUserLimit(string blockName) => InvokeWCF(ch => ch.GetHighUserLimit(blockName), StringResult);
        public Result SetHighUserLimit(string blockName, string value) => InvokeWCF(ch => ch.SetHighUserLimit(blockName, value), Result);
        public StringResult GetUserDefaultValue(string blockName) => InvokeWCF(ch => ch.GetUserDefaultValue(blockName), StringResult);
        public Result SetUserDefaultValue(string blockName, string value) => InvokeWCF(ch => ch.SetUserDefaultValue(blockName, value), Result);
        public StringResult GetExpectedReferenceValue(string blockName) => InvokeWCF(ch => ch.GetExpectedReferenceValue(blockName), StringResult);
        public Result SetExpectedReferenceValue(string blockName, string value) => InvokeWCF(ch => ch.SetExpectedReferenceValue(blockName, value), Result);
        public BooleanResult GetInputParameterizationDisabled(string blockName) => InvokeWCF(ch => ch.GetInputParameterizationDisabled(blockName), BooleanResult);
        public Result SetInputParameterizationDisabled(string blockName, bool value) => InvokeWCF(ch => ch.SetInputParameterizationDisabled(blockName, value), Result);
        /// <summary>
        /// Both return BoundsResult, so moving a block yields a bounds value as well as a status. x
        /// and y are ints here, unlike the floats of GotoLocation.
        /// </summary>
        public BoundsResult GetBlockBounds(string blockName) => InvokeWCF(ch => ch.GetBlockBounds(blockName), BoundsResult);
        public BoundsResult SetBlockLocation(string blockName, int x, int y) => InvokeWCF(ch => ch.SetBlockLocation(blockName, x, y), BoundsResult);
        public StringResult GetBlockType(string blockName) => InvokeWCF(ch => ch.GetBlockType(blockName), StringResult);
        public StringResult GetUniqueBlockType(string blockName) => InvokeWCF(ch => ch.GetUniqueBlockType(blockName), StringResult);
        public BooleanResult IsUserBlock(string blockName) => InvokeWCF(ch => ch.IsUserBlock(blockName), BooleanResult);
        public BooleanResult IsCUserBlock(string blockName) => InvokeWCF(ch => ch.IsCUserBlock(blockName), BooleanResult);
        public StringResult GetBlockDescription(string blockName) => InvokeWCF(ch => ch.GetBlockDescription(blockName), StringResult);
        public Result SetBlockDescription(string blockName, string description) => InvokeWCF(ch => ch.SetBlockDescription(blockName, description), Result);
        public StringResult GetBlockGroup(string blockName) => InvokeWCF(ch => ch.GetBlockGroup(blockName), StringResult);
        public Result SetBlockGroup(string blockName, string group) => InvokeWCF(ch => ch.SetBlockGroup(blockName, group), Result);
        public StringResult GetBlockUsage(string blockName) => InvokeWCF(ch => ch.GetBlockUsage(blockName), StringResult);
        public Result SetBlockUsage(string blockName, string usage) => InvokeWCF(ch => ch.SetBlockUsage(blockName, usage), Result);
        public StringResult GetBlockUnits(string blockName) => InvokeWCF(ch => ch.GetBlockUnits(blockName), StringResult);
        public Result SetBlockUnits(string blockName, string units) => InvokeWCF(ch => ch.SetBlockUnits(blockName, units), Result);
        public StringResult GetBlockDocumentationStyle(string blockName) => InvokeWCF(ch => ch.GetBlockDocumentationStyle(blockName), StringResult);
        public Result SetBlockDocumentationStyle(string blockName, string style) => InvokeWCF(ch => ch.SetBlockDocumentationStyle(blockName, style), Result);
        public BooleanResult IsBlockDescriptionShown(string blockName) => InvokeWCF(ch => ch.IsBlockDescriptionShown(blockName), BooleanResult);
        public Result ShowBlockDescription(string blockName, bool show) => InvokeWCF(ch => ch.ShowBlockDescription(blockName, show), Result);
        public BooleanResult IsBlockGroupShown(string blockName) => InvokeWCF(ch => ch.IsBlockGroupShown(blockName), BooleanResult);
        public Result ShowBlockGroup(string blockName, bool show) => InvokeWCF(ch => ch.ShowBlockGroup(blockName, show), Result);
        public BooleanResult IsBlockUsageShown(string blockName) => InvokeWCF(ch => ch.IsBlockUsageShown(blockName), BooleanResult);
        public Result ShowBlockUsage(string blockName, bool show) => InvokeWCF(ch => ch.ShowBlockUsage(blockName, show), Result);
        public BooleanResult IsBlockUnitsShown(string blockName) => InvokeWCF(ch => ch.IsBlockUnitsShown(blockName), BooleanResult);
        public Result ShowBlockUnits(string blockName, bool show) => InvokeWCF(ch => ch.ShowBlockUnits(blockName, show), Result);
        public BooleanResult GetSuppressInputEncapsulationWarnings(string blockName) => InvokeWCF(ch => ch.GetSuppressInputEncapsulationWarnings(blockName), BooleanResult);
        public Result SetSuppressInputEncapsulationWarnings(string blockName, bool value) => InvokeWCF(ch => ch.SetSuppressInputEncapsulationWarnings(blockName, value), Result);
        public BooleanResult GetSuppressOutputEncapsulationWarnings(string blockName) => InvokeWCF(ch => ch.GetSuppressOutputEncapsulationWarnings(blockName), BooleanResult);
        public Result SetSuppressOutputEncapsulationWarnings(string blockName, bool value) => InvokeWCF(ch => ch.SetSuppressOutputEncapsulationWarnings(blockName, value), Result);
        public BooleanResult IsSpecialShape(string blockName) => InvokeWCF(ch => ch.IsSpecialShape(blockName), BooleanResult);
        public Result SetSpecialShape(string blockName, bool special) => InvokeWCF(ch => ch.SetSpecialShape(blockName, special), Result);
        /// <summary>
        /// Width queries return IntegerResult; SetMinimumWidth sends its int unchanged.
        /// </summary>
        public BooleanResult SupportsMinimumWidth(string blockName) => InvokeWCF(ch => ch.SupportsMinimumWidth(blockName), BooleanResult);
        public IntegerResult GetMinimumWidth(string blockName) => InvokeWCF(ch => ch.GetMinimumWidth(blockName), IntegerResult);
        public IntegerResult GetWidth(string blockName) => InvokeWCF(ch => ch.GetWidth(blockName), IntegerResult);
        public Result SetMinimumWidth(string blockName, int value) => InvokeWCF(ch => ch.SetMinimumWidth(blockName, value), Result);
        /// <summary>
        /// CreateBlock takes the block type, new name, module, sheet number and integer position,
        /// in that order.
        /// </summary>
        public Result CreateBlock(string blockType, string blockName, string moduleName, int sheetNumber, int x, int y) => InvokeWCF(ch => ch.CreateBlock(blockType, blockName, moduleName, sheetNumber, x, y), Result);
        public Result RenameBlock(string blockName, string newBlockName) => InvokeWCF(ch => ch.RenameBlock(blockName, newBlockName), Result);
        public Result DeleteBlock(string blockName) => InvokeWCF(ch => ch.DeleteBlock(blockName), Result);
        public Result ConvertBlock(string blockName, string newBlockType, string conversionMappingFileName) => InvokeWCF(ch => ch.ConvertBlock(blockName, newBlockType, conversionMappingFileName), Result);
        public Result OLCUnlockBlock(string blockName) => InvokeWCF(ch => ch.OLCUnlockBlock(blockName), Result);
        public Result SetOLCMode(bool on) => InvokeWCF(ch => ch.SetOLCMode(on), Result);
        /// <summary>
        /// Repeat-group limits are queried by block type, while the current count takes a block
        /// name plus a repeat number.
        /// </summary>
        public IntegerResult GetMinRepeats(string blockType, string repeatGroupName) => InvokeWCF(ch => ch.GetMinRepeats(blockType, repeatGroupName), IntegerResult);
        public IntegerResult GetMaxRepeats(string blockType, string repeatGroupName) => InvokeWCF(ch => ch.GetMaxRepeats(blockType, repeatGroupName), IntegerResult);
        public IntegerResult GetNumRepeats(string blockName, string repeatGroupName, int repeatGroupRepeatNumber) => InvokeWCF(ch => ch.GetNumRepeats(blockName, repeatGroupName, repeatGroupRepeatNumber), IntegerResult);
        /// <summary>
        /// forceHidden is forwarded as given. Insert and delete both address repeats by group name,
        /// group repeat number, start repeat and count.
        /// </summary>
        public Result InsertRepeats(string blockName, string repeatGroupName, int repeatGroupRepeatNumber, int insertRepeatNumber, int insertCount, bool forceHidden) => InvokeWCF(ch => ch.InsertRepeats(blockName, repeatGroupName, repeatGroupRepeatNumber, insertRepeatNumber, insertCount, forceHidden), Result);
        public Result DeleteRepeats(string blockName, string repeatGroupName, int repeatGroupRepeatNumber, int deleteRepeatNumber, int deleteCount) => InvokeWCF(ch => ch.DeleteRepeats(blockName, repeatGroupName, repeatGroupRepeatNumber, deleteRepeatNumber, deleteCount), Result);
        public BooleanResult IsFieldShown(string fullFieldName) => InvokeWCF(ch => ch.IsFieldShown(fullFieldName), BooleanResult);
        public Result ShowField(string fullFieldName, bool show) => InvokeWCF(ch => ch.ShowField(fullFieldName, show), Result);
        public InputValueResult GetInputValue(string fullInputFieldName) => InvokeWCF(ch => ch.GetInputValue(fullInputFieldName), InputValueResult);
        public Result SetInputValue(string fullInputFieldName, string value) => InvokeWCF(ch => ch.SetInputValue(fullInputFieldName, value), Result);
        public BooleanResult HasInvertBubble(string fullInputFieldName) => InvokeWCF(ch => ch.HasInvertBubble(fullInputFieldName), BooleanResult);
        public Result SetInvertBubble(string fullInputFieldName, bool set) => InvokeWCF(ch => ch.SetInvertBubble(fullInputFieldName, set), Result);
        /// <summary>
        /// CreateLink takes the output field first and the input field second.
        /// </summary>
        public Result CreateLink(string fullOutputFieldName, string fullInputFieldName) => InvokeWCF(ch => ch.CreateLink(fullOutputFieldName, fullInputFieldName), Result);
        public BooleanResult IsConnectedByLink(string fullFieldName) => InvokeWCF(ch => ch.IsConnectedByLink(fullFieldName), BooleanResult);
        public Result ChangeLinkIntoReference(string fullInputFieldName) => InvokeWCF(ch => ch.ChangeLinkIntoReference(fullInputFieldName), Result);
        public BooleanResult CanBeChangedIntoLink(string fullInputFieldName) => InvokeWCF(ch => ch.CanBeChangedIntoLink(fullInputFieldName), BooleanResult);
        public Result ChangeReferenceIntoLink(string fullInputFieldName) => InvokeWCF(ch => ch.ChangeReferenceIntoLink(fullInputFieldName), Result);

        /// <summary>
        /// Each undo or redo call runs on its own channel. UndoCount and a following Undo are two
        /// independent requests, and nothing here holds state between them.
        /// </summary>
        public IntegerResult UndoCount() => InvokeWCF(ch => ch.UndoCount(), IntegerResult);
        public Result Undo() => InvokeWCF(ch => ch.Undo(), Result);
        public IntegerResult RedoCount() => InvokeWCF(ch => ch.RedoCount(), IntegerResult);
        public Result Redo() => InvokeWCF(ch => ch.Redo(), Result);

        /// <summary>
        /// Path setters forward the path string as given.
        /// </summary>
        public Result SetProductPath(string path) => InvokeWCF(ch => ch.SetProductPath(path), Result);
        public Result SetSharedProductPath(string path) => InvokeWCF(ch => ch.SetSharedProductPath(path), Result);
        public Result SetTemplatePath(string path) => InvokeWCF(ch => ch.SetTemplatePath(path), Result);
        public StringArrayResult GetSupportedBlockTypes() => InvokeWCF(ch => ch.GetSupportedBlockTypes(), StringArrayResult);
        public StringArrayResult GetRestrictedBlockTypes() => InvokeWCF(ch => ch.GetRestrictedBlockTypes(), StringArrayResult);
        /// <summary>
        /// Block definition queries are keyed by block type, not block name, and count limits come
        /// back as strings.
        /// </summary>
        public StringResult GetBlockDef_MinCountLimit(string blockType) => InvokeWCF(ch => ch.GetBlockDef_MinCountLimit(blockType), StringResult);
        public StringResult GetBlockDef_MaxCountLimit(string blockType) => InvokeWCF(ch => ch.GetBlockDef_MaxCountLimit(blockType), StringResult);
        public StringArrayResult GetBlockDef_InputFields(string blockType) => InvokeWCF(ch => ch.GetBlockDef_InputFields(blockType), StringArrayResult);
        public StringArrayResult GetBlockDef_OutputFields(string blockType) => InvokeWCF(ch => ch.GetBlockDef_OutputFields(blockType), StringArrayResult);
        public StringArrayResult GetBlockDef_RepeatGroups(string blockType) => InvokeWCF(ch => ch.GetBlockDef_RepeatGroups(blockType), StringArrayResult);
        public StringArrayResult GetRepeatGroupDef_InputFields(string blockType, string repeatGroupName) => InvokeWCF(ch => ch.GetRepeatGroupDef_InputFields(blockType, repeatGroupName), StringArrayResult);
        public StringArrayResult GetRepeatGroupDef_OutputFields(string blockType, string repeatGroupName) => InvokeWCF(ch => ch.GetRepeatGroupDef_OutputFields(blockType, repeatGroupName), StringArrayResult);
        public StringArrayResult GetRepeatGroupDef_NestedRepeatGroups(string blockType, string repeatGroupName) => InvokeWCF(ch => ch.GetRepeatGroupDef_NestedRepeatGroups(blockType, repeatGroupName), StringArrayResult);
        public StringArrayResult GetBlockDef_RategroupList(string blockType) => InvokeWCF(ch => ch.GetBlockDef_RategroupList(blockType), StringArrayResult);
        /// <summary>
        /// Input field definition queries take the block type and the field definition name. Limits
        /// and the default come back as StringResult, allowed values as StringArrayResult.
        /// </summary>
        public StringResult GetInputFieldDef_LowValueLimit(string blockType, string fieldDefName) => InvokeWCF(ch => ch.GetInputFieldDef_LowValueLimit(blockType, fieldDefName), StringResult);
        public StringResult GetInputFieldDef_HighValueLimit(string blockType, string fieldDefName) => InvokeWCF(ch => ch.GetInputFieldDef_HighValueLimit(blockType, fieldDefName), StringResult);
        public StringResult GetInputFieldDef_DefaultValue(string blockType, string fieldDefName) => InvokeWCF(ch => ch.GetInputFieldDef_DefaultValue(blockType, fieldDefName), StringResult);
        /// <summary>
        /// Like every array query here, its data should be read only after ResultCode shows
        /// success, because a failed invoke leaves the array unset by this class.
        /// </summary>
        public StringArrayResult GetInputFieldDef_AllowedValues(string blockType, string fieldDefName) => InvokeWCF(ch => ch.GetInputFieldDef_AllowedValues(blockType, fieldDefName), StringArrayResult);
    }
}
