/*
 * Holds six descriptive strings for an analysis workflow behind IAnalysisWorkflowData, each
 * exposed as a plain read/write property over its own backing field. Every field starts as an
 * empty string, so a new instance returns "" rather than null until a value is assigned.
 */
namespace Zensaro.WorkflowFramework
{
    public class AnalysisWorkflowData : IAnalysisWorkflowData
    {
        /// <summary>
        /// Setters perform no validation, so null or any other value can still be stored here after
        /// construction.
        /// </summary>
        private string workflowId = string.Empty;
        private string workflowScript = string.Empty;
        private string workflowDisplayName = string.Empty;
        private string workflowShortName = string.Empty;
        private string workflowPath = string.Empty;
        private string deleteWorkflowParamFile = string.Empty;

        #region IAnalysisWorkflowData Members

        public string WorkflowId
        {
            get { return workflowId; }
            set { workflowId = value; }
        }

        public string WorkflowScript
        {
            get { return workflowScript; }
            set { workflowScript = value; }
        }

        public string WorkflowDisplayName
        {
            get { return workflowDisplayName; }
            set { workflowDisplayName = value; }
        }

        public string WorkflowShortName
        {
            get { return workflowShortName; }
            set { workflowShortName = value; }
        }

        public string WorkflowPath
        {
            get { return workflowPath; }
            set { workflowPath = value; }
        }

        public string DeleteWorkflowParamFile
        {
            get { return deleteWorkflowParamFile; }
            set { deleteWorkflowParamFile = value; }
        }

        #endregion IAnalysisWorkflowData Members
    }
}
