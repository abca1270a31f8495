/*
 * The values that creating a workflow writes back for a run: its id, script, display and short
 * names, folder and delete-workflow parameter file.
 */
namespace Zensaro.WorkflowFramework
{
    public interface IAnalysisWorkflowData
    {
        string WorkflowId { get; set; }
        string WorkflowScript { get; set; }
        string WorkflowDisplayName { get; set; }
        string WorkflowShortName { get; set; }
        string WorkflowPath { get; set; }
        string DeleteWorkflowParamFile { get; set; }
    }
}
