/*
 * Plain in-memory holder for the step parameters. The collections are created with the object and
 * exposed by reference through getter-only properties, so callers fill them in place. The names,
 * folders and flags are ordinary settable properties.
 */
using System;
using System.Collections.Generic;

namespace Zensaro.WorkflowFramework
{
    public class WFStepParams : IWorkflowStepParameters
    {
        /// <summary>
        /// The fields are readonly and the properties have no setter, so each dictionary lives as
        /// long as the object. Anything added through a property stays visible to
        /// WFStepParamFileCreator.
        /// </summary>
        private readonly Dictionary<String, String> _aptAnalysisParams = new Dictionary<String, String>();
        private readonly Dictionary<String, String> _metaData = new Dictionary<String, String>();
        private readonly Dictionary<String, String> _workflowParams = new Dictionary<String, String>();
        /// <summary>
        /// Each name maps to a list, which the file creator writes as one line per item.
        /// </summary>
        private readonly Dictionary<String, List<String>> _dataSource = new Dictionary<String, List<String>>();
        private readonly List<String> _arrayType = new List<String>();

        public Dictionary<String, String> AptAnalysisParams
        {
            get { return _aptAnalysisParams; }
        }

        public Dictionary<String, String> MetaData
        {
            get { return _metaData; }
        }

        public Dictionary<String, String> WorkflowParams
        {
            get { return _workflowParams; }
        }

        public Dictionary<String, List<String>> DataSource
        {
            get { return _dataSource; }
        }

        public List<String> ArrayType
        {
            get { return _arrayType; }
        }

        public String WorkflowShortName { get; set; }
        public String WorkflowScriptName { get; set; }
        public String OutputFolder { get; set; }
        public String ErrorMsg { get; set; }
        public String APTParamFile { get; set; }
        public String WorkflowFolder { get; set; }
        public String TempFolder { get; set; }
        public String LibraryPath { get; set; }
        public String LogPath { get; set; }
        public Boolean CreateAPTOutputFolder { get; set; }
        public Boolean CreateAPTTempFolderFromOutput { get; set; }
    }
}
