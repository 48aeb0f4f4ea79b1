/*
 * Defines the outcome codes, the statuses and the value-carrying structs that IAPI operations
 * return; the ...Result structs pair a Result with a Value.
 */
namespace GAPAPI {
    using System;
    using System.ServiceModel;

    public enum ResultCode {
        /// <summary>
        /// default(ResultCode) is 0, which is SUCCESS, not UNKNOWN.
        /// </summary>
        UNKNOWN = -1,
        SUCCESS = 0,
        FAILED = 1,
        EXCEPTION = 2,
        BAD_ARGUMENT = 3,
        INVALID_STATE = 4,
        NOT_FOUND = 5,
        UNSAVED_CHANGES = 6,
        NOT_LICENSED = 7,
        SECURITY_LOCKOUT = 8,
        PROJECT_ARCHIVE_LOCKED = 9,
        NOT_SUPPORTED = 10,
        /// <summary>
        /// Success and InvokeError share the values 0 and 2 with SUCCESS and EXCEPTION, so they
        /// compare equal.
        /// </summary>
        Success = SUCCESS,
        InvokeError = EXCEPTION
    }

    public enum Status {
        ERROR = 0,
        WARNING = 1,
        INFO = 2,
        CHECKED = 3,
        EQUAL = 4,
        NOT_EQUAL = 5,
        NO_ACTION = 6,
        OTHER = 7
    }

    public struct ResultArrayResult {
        public Result Result;
        public Result[] Value;
    }

    public struct ModuleExportSpecResult {
        public Result Result;
        public ModuleExportSpec Value;
    }


    public struct TemplateProperties {
        public string FileName;
        public string ProductName;
        public string Version;
        public string DllRevision;
        public string BuildDate;
        public string TrunkProductName;
        public string TrunkVersion;
    }
}
