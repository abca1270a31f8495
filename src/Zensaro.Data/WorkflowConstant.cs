/*
 * Holds a single workflow setting: whether a progress bar is allowed.
 */
namespace Zensaro.Data
{
    public class WorkflowConstant
    {
        public bool AllowProgressbar { get; set; }
    }
}
