/*
 * Extends the shared workflow input parameters with an assay type, a reference model file, a
 * text-output flag and a settable user settings file. The constructor hands every argument to the
 * base class, which validates them and stores them. The Cyto-specific values are not constructor
 * arguments, so callers assign them through the properties after creating the object.
 */
using System.Collections.Generic;

namespace Zensaro.WorkflowFramework
{
    public class CytoInputParameters : WorkflowInputParameters
    {
        public CytoInputParameters(string arrayType, string analysisType, string workflowName, 
            string libraryPath, string workflowScript, string awConfigDB, string systemConfigDB, string awUserSettingDB,
            string annotationFile, InputTable table, string outputFolder, string suffix, Dictionary<string, string> paramValues = null) :
            base(arrayType, analysisType, workflowName, libraryPath, workflowScript, awConfigDB, systemConfigDB, awUserSettingDB, annotationFile, table, outputFolder, suffix, paramValues)
        { }

        private string assayType = string.Empty;
        public string AssayType 
        {
            get { return assayType; }
            set { assayType = value; }
        }

        private string refModelFile = string.Empty;
        public string RefModelFile 
        {
            get { return refModelFile; }
            set { refModelFile = value; }
        }
        private string userSettingsFile = string.Empty;
        /// <summary>
        /// Overrides the base virtual auto-property with this class's own field, so reads through a
        /// base-typed reference also reach this field and start at "" instead of the base default
        /// of null.
        /// </summary>
        public override string UserSettingsFile  
        {
            get { return userSettingsFile; }
            set { userSettingsFile = value; }
        }
        /// <summary>
        /// Defaults to false unless the caller sets it after construction.
        /// </summary>
        public bool IsTextOutput 
        {
            get; set;
        }

    }
}
