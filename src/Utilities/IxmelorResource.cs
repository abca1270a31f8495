/*
 * Holds the constant strings that the workflow framework and its callers share. These are the keys
 * for DIContainer registrations and for the settings databases, the job types a script may use,
 * file-name formats and limits, and user-facing messages. A key here must match the Key column of
 * the Settings table that ConfigurationAccess reads, or lookups return null.
 */
namespace Utilities
{
    /// <summary>
    /// Keys, job types, formats and messages shared by the workflow framework.
    /// </summary>
    public static class IxmelorResource
    {
        // DIContainer keys
        public const string TextLoggerKey = "TextLogger";
        /// <summary>
        /// Program registers the logger and the history data access under these two keys, and a
        /// Resolve must use the same type and key to find them.
        /// </summary>
        public const string WFHistoryKey = "WorkflowHistoryDataAccess";

        // Job types of a workflow script
        public const string APTJobType = "APT";
        public const string APT2JobType = "APT2";
        public const string CreateAPTInputFileJobType = "CreateAPTInputFile";
        public const string CreateCelPairSelectionFileJobType = "CreateCelPairSelectionFile";

        // System configuration keys
        public const string ConfigProductNameKey = "ProductName";
        public const string ConfigProductVersionKey = "ProductVersion";
        public const string ConfigProgramCompanyKey = "ProgramCompany";
        public const string ConfigIntendedUseKey = "IntendedUse";
        public const string ConfigTempPathKey = "TempPath";
        public const string ConfigLocalWorkFolderKey = "LocalWorkFolder";
        public const string ConfigLogPathKey = "LogPath";

        // Analysis workflow user settings keys
        public const string ConfigQCHistoryPathKey = "QCHistoryPath";
        /// <summary>
        /// The stored key is "LibraryPath", whatever the constant is called, and Program writes the
        /// library folder under it.
        /// </summary>
        public const string WorkFlowLibraryFilePath = "LibraryPath";

        // Analysis workflow configuration keys
        public const string ConfigWorkflowDBKey = "WorkflowDBPath";

        // Names and formats
        public const string WFDot = ".";
        public const string WFStepParamsExt = ".params";
        /// <summary>
        /// A DateTime format that gives an underscore, the date as eight digits, another underscore
        /// and the time as six digits, so it can be appended to a name.
        /// </summary>
        public const string TimestampFormat = "_yyyyMMdd_HHmmss";
        /// <summary>
        /// Kept as a string and turned into a number by UtilitiesHelper.FileLengthOk with
        /// Convert.ToInt32, so it must stay a decimal integer.
        /// </summary>
        public const string MaxFileLength = "80";
        /// <summary>
        /// The four placeholders take, in order, a label, a message, a source and a stack trace;
        /// LogFormat2 keeps only the first two.
        /// </summary>
        public const string LogFormat = "{0}: {1} Source: {2} Stack: {3}";
        public const string LogFormat2 = "{0}: {1}";

        // Messages
        public const string QChistoryEmpty = "The QC history folder is not set in the analysis settings.";
        /// <summary>
        /// {0} is filled with the folder path.
        /// </summary>
        public const string QChistoryNotAccess = "The QC history folder {0} cannot be accessed.";
        public const string QChistoryNoWriteRights = "The QC history folder {0} cannot be written to.";
        public const string ConfigurationDBError = "There is a problem with the configuration database {0}.";
    }
}
