/*
 * The read-only inputs a caller hands over to create one run. They cover the array type, the
 * library and annotation paths, the script and configuration databases, the sample table, the
 * output folder, an optional parameter map and the submit date.
 */
using System;
using System.Collections.Generic;

namespace Zensaro.WorkflowFramework
{
    public interface IWorkflowInputParameters
    {
        string ApplicationId { get; }
        string ArrayType { get; }
        string WorkflowName { get; }
        string LibraryPath { get; }
        string WorkflowScript { get; }
        string AWConfigDB { get; }
        string SystemConfigDB { get; }
        string AWUserSettingDB { get; }
        string AnnotationFile { get; }
        string OutputFolder { get; }
        InputTable Table { get; }
        string Suffix { get; }
        Dictionary<string, string> ParamValues { get; }
        DateTime SubmitDate { get; }
    }
}
