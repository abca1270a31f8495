/*
 * Carries one job's name, type, parameters and executable, plus a flag marking a delete-workflow
 * job.
 */
namespace Zensaro.Data
{
    public class JobItem
    {
        public string JobName { get; set; }
        public string JobType { get; set; }
        public string JobParams { get; set; }
        public string ExecutableName { get; set; }
        public bool IsDeleteWorkflowJob { get; set; }
    }
}
