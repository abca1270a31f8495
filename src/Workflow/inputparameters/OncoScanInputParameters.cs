/*
 * Adds three reference-file paths to the shared workflow input parameters. The values are fixed at
 * construction because their setters are private. All other arguments go unchanged to the base
 * constructor, which validates them, while these three are stored without any check, so null or
 * empty paths are accepted.
 */
using System.Collections.Generic;

namespace Zensaro.WorkflowFramework
{
    public class OncoScanInputParameters : WorkflowInputParameters
    {
        public string RefModelFile { get; private set; }
        public string SomaticMutationRefModelFile { get; private set; }
        public string SomaticMutationThresholdFile { get; private set; }


        public OncoScanInputParameters(string arrayType, string analysisType, string workflowName, 
            string libraryPath, string workflowScript, string awConfigDB, string systemConfigDB, string awUserSettingDB,
            string annotationFile, string refModelFile, string somaticMutation, string thresholdFile,InputTable table, 
            string outputFolder, string suffix, Dictionary<string, string> parameters = null) : 
            base(arrayType, analysisType, workflowName, libraryPath, workflowScript, awConfigDB, systemConfigDB,
                awUserSettingDB, annotationFile, table, outputFolder, suffix, parameters)
        {
            // Assigned after the base constructor has already validated and stored the shared
            // arguments.
            RefModelFile = refModelFile;
            SomaticMutationRefModelFile = somaticMutation;
            SomaticMutationThresholdFile = thresholdFile;
        }

        /// <summary>
        /// Replaces the base virtual property with separate auto-property storage, defaulting to
        /// null, so any value set on this object lives here rather than in the base property's
        /// storage.
        /// </summary>
        public override string UserSettingsFile
        {
            get;
            set;
        }
    }
}
