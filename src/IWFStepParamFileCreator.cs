/*
 * Contract for writing a job step's parameter file, either limited to a template's parameter names
 * or built from all the step's parameters.
 */
using System;
using Zensaro.Data;

namespace Zensaro.WorkflowFramework
{
    public interface IWFStepParamFileCreator
    {
        void LoadParameters(String templateName);
        Boolean CreateWFStepFile(JobItem jobItem, IWorkflowStepParameters wfParams, String templateName, String paramFile);
        Boolean CreateWFStepFile(JobItem jobItem, IWorkflowStepParameters wfParams, String paramFile);
    }
}
