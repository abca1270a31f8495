/*
 * Contract for building a workflow run from input parameters, undoing it on user request, and
 * reporting its error text and warnings.
 */
using System;
using System.Collections.Generic;

namespace Zensaro.WorkflowFramework
{
    public interface IWorkflowCreationManager
    {
        bool CreateWorkflow(IWorkflowInputParameters inputParams, IAnalysisWorkflowData workflowData);
        void UserRollbackWorkflow();
        bool GetAllowProgressbar(string workflowScript);
        String ErrMsg { get; }
        List<string> WarningMsg { get; }
    }
}
