/*
 * Bundles the inputs for one workflow run and serves as the shared base for assay-specific
 * parameter classes. The constructor rejects missing required values, generates a unique
 * application ID, stores a clone of the input table and keeps the rest as given. Every value it
 * sets lives in a readonly field behind a getter-only property. UserSettingsFile, which subclasses
 * can override, and SubmitDate remain writable.
 */
using System;
using System.Collections.Generic;

namespace Zensaro.WorkflowFramework
{
    public abstract class WorkflowInputParameters : IWorkflowInputParameters
    {

        #region Properties

        /// <summary>
        /// Holds the Guid generated in the constructor, rendered as the default 36-character
        /// hyphenated form.
        /// </summary>
        public string ApplicationId
        {
            get { return _applicationID; }
        }
        public string ArrayType
        {
            get { return _arrayType; }
        }
        public string AnalysisType
        {
            get { return _analysisType; }
        }
        public string WorkflowName
        {
            get { return _workflowName; }
        }
        public string LibraryPath
        {
            get { return _libraryPath; }
        }
        public string WorkflowScript
        {
            get { return _workflowScript; }
        }
        public string AWConfigDB
        {
            get { return _awConfigDB; }
        }
        public string SystemConfigDB
        {
            get { return _systemConfigDB; }
        }
        public string AWUserSettingDB
        {
            get { return _awUserSettingDB; }
        }
        public string AnnotationFile
        {
            get { return _annotationFile; }
        }
        public string OutputFolder
        {
            get { return _outputFolder; }
        }
        /// <summary>
        /// Returns the object produced by table.Clone() at construction, not the instance the
        /// caller passed in.
        /// </summary>
        public InputTable Table
        {
            get { return _table; }
        }
        public string Suffix
        {
            get { return _suffix; }
        }
        /// <summary>
        /// Returns the same dictionary reference passed to the constructor, which may be null when
        /// the argument was omitted. Changes the caller makes to that dictionary afterwards are
        /// visible through this property.
        /// </summary>
        public Dictionary<string, string> ParamValues
        {
            get { return _paramValues; }
        }

        #endregion

        #region Constructor

        public WorkflowInputParameters(string arrayType, string analysisType, string workflowName, 
            string libraryPath, string workflowScript, string awConfigDB, string systemConfigDB, string awUserSettingDB,
            string annotationFile, InputTable table, string outputFolder, string suffix, Dictionary<string, string> ParamValues = null)
        {
            // Checks run in a fixed order and the first failure throws, so only one bad argument
            // is reported per call. Whitespace-only text such as "  " fails the same way as null.
            // The workflowName, annotationFile and suffix arguments are never checked and may be
            // null or empty.
            if (string.IsNullOrWhiteSpace(arrayType))
            {
                throw new ArgumentException("arrayType cannot be null or whitespace.", "arrayType");
            }
            if (string.IsNullOrWhiteSpace(analysisType))
            {
                throw new ArgumentException("analysisType cannot be null or whitespace.", "analysisType");
            }
            if (string.IsNullOrWhiteSpace(libraryPath))
            {
                throw new ArgumentException("libraryPath cannot be null or whitespace.", "libraryPath");
            }
            if (string.IsNullOrWhiteSpace(workflowScript))
            {
                throw new ArgumentException("workflowScript cannot be null or whitespace.", "workflowScript");
            }
            if (string.IsNullOrWhiteSpace(awConfigDB))
            {
                throw new ArgumentException("awConfigDB cannot be null or whitespace.", "awConfigDB");
            }
            if (string.IsNullOrWhiteSpace(systemConfigDB))
            {
                throw new ArgumentException("systemConfigDB cannot be null or whitespace.", "systemConfigDB");
            }
            if (string.IsNullOrWhiteSpace(awUserSettingDB))
            {
                throw new ArgumentException("awUserSettingDB cannot be null or whitespace.", "awUserSettingDB");
            }
            if (string.IsNullOrWhiteSpace(outputFolder))
            {
                throw new ArgumentException("outputFolder cannot be null or whitespace.", "outputFolder");
            }
            // Checked after all string arguments, so a call with both a blank string and a null
            // table reports the string error.
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            // A new Guid is created on each construction, so two objects built from identical
            // arguments still get different IDs.
            _applicationID = Guid.NewGuid().ToString();
            _arrayType = arrayType;
            _analysisType = analysisType;
            _workflowName = workflowName;
            _libraryPath = libraryPath;
            _workflowScript = workflowScript;
            _awConfigDB = awConfigDB;
            _systemConfigDB = systemConfigDB;
            _awUserSettingDB = awUserSettingDB;
            _annotationFile = annotationFile;
            // Clone is applied here, after the null check above, so it is never called on a null
            // table.
            _table = table.Clone();
            _outputFolder = outputFolder;
            _suffix = suffix;
            // Stored by reference, without copying, unlike the table.
            _paramValues = ParamValues;
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Every field is readonly and assigned only in the constructor, which is what makes the
        /// getter-only properties fixed for the object's lifetime.
        /// </summary>
        private readonly string _applicationID;
        private readonly string _arrayType;
        private readonly string _analysisType;
        private readonly string _workflowName;
        private readonly string _libraryPath;
        private readonly string _workflowScript;
        private readonly string _awConfigDB;
        private readonly string _systemConfigDB;
        private readonly string _awUserSettingDB;
        private readonly string _annotationFile;
        private readonly string _outputFolder;
        private readonly InputTable _table;
        private readonly string _suffix;
        private readonly Dictionary<string, string> _paramValues;

        #endregion

        /// <summary>
        /// Virtual so subclasses can supply their own storage and default. In this base class it
        /// starts as null.
        /// </summary>
        public virtual string UserSettingsFile { get; set; }
        /// <summary>
        /// The constructor never sets this, so it stays DateTime.MinValue until a caller assigns
        /// it.
        /// </summary>
        public DateTime SubmitDate { get; set; }
    }
}
