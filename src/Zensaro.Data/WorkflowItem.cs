/*
 * Describes one submitted workflow run; WorkflowHistoryDataAccess saves each property as a column
 * and removes records by SubmitDate.
 */
using System;

namespace Zensaro.Data
{
    public class WorkflowItem
    {
        public string WorkflowName { get; set; }
        public DateTime SubmitDate { get; set; }
        public string WorkflowPath { get; set; }
        public string WorkflowShortName { get; set; }
        public string WorkflowDisplayName { get; set; }
        public string DeleteWorkflowParamFile { get; set; }
    }
}
