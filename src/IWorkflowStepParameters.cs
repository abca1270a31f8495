/*
 * Holds what a step parameter file is built from. Name-to-value dictionaries hold single values,
 * while DataSource maps one name to several values. It also carries the run's names, folders and
 * error text. WFStepParamFileCreator reads the dictionaries and writes back ErrorMsg and
 * APTParamFile.
 */
using System;
using System.Collections.Generic;

namespace Zensaro.WorkflowFramework
{
    public interface IWorkflowStepParameters
    {
        Dictionary<String, String> AptAnalysisParams { get; }
        Dictionary<String, String> MetaData { get; }
        Dictionary<String, String> WorkflowParams { get; }
        Dictionary<String, List<String>> DataSource { get; }
        List<String> ArrayType { get; }
        String WorkflowShortName { get; set; }
        String WorkflowScriptName { get; set; }
        String OutputFolder { get; set; }
        String ErrorMsg { get; set; }
        String APTParamFile { get; set; }
        String WorkflowFolder { get; set; }
        String TempFolder { get; set; }
        String LibraryPath { get; set; }
        String LogPath { get; set; }
        Boolean CreateAPTOutputFolder { get; set; }
        Boolean CreateAPTTempFolderFromOutput { get; set; }
    }
}
