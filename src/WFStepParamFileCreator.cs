/*
 * Writes a job step's parameter file as name=value lines. One overload limits the file to the
 * names listed in a template file; the other writes every parameter the step holds. Both hand a
 * line producer to WriteStepFile, which runs it and writes the file. Any exception from building
 * the lines or writing them, including a template name with no value, becomes a false result with
 * wfParams.ErrorMsg set. The last loaded template is cached on the instance and read again only
 * when a different path is passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilities;
using Zensaro.Data;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Writes a job's step parameter file as name=value lines; one implementation serves every job type.
    /// </summary>
    public class WFStepParamFileCreator : IWFStepParamFileCreator
    {
        /// <summary>
        /// Cache of the last template: its path and its trimmed, non-blank lines. Both are null
        /// until LoadParameters runs.
        /// </summary>
        private String _templateName;
        private List<String> _templateParams;

        /// <summary>
        /// Reads the template: one parameter name a line.
        /// </summary>
        public void LoadParameters(String templateName)
        {
            // Each line is trimmed and blank lines are dropped, so "  outputFolder " becomes
            // outputFolder and an empty line adds no name. A missing file throws here.
            _templateParams = File.ReadAllLines(templateName).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            _templateName = templateName;
        }

        /// <summary>
        /// Writes just the template's names, their values looked up in WorkflowParams, MetaData, then DataSource.
        /// </summary>
        public Boolean CreateWFStepFile(JobItem jobItem, IWorkflowStepParameters wfParams, String templateName,
                                        String paramFile)
        {
            return WriteStepFile(wfParams, paramFile, () =>
            {
                // The cache is matched by path string alone, so each instance reads a given
                // template path once.
                if (templateName != _templateName)
                {
                    LoadParameters(templateName);
                }

                List<String> lines = new List<String>();
                foreach (String name in _templateParams)
                {
                    String value;
                    List<String> values;
                    // WorkflowParams is tried before MetaData, so a name present in both takes the
                    // WorkflowParams value and gives exactly one line.
                    if (wfParams.WorkflowParams.TryGetValue(name, out value) || wfParams.MetaData.TryGetValue(name, out value))
                    {
                        lines.Add(name + "=" + value);
                    }
                    else if (wfParams.DataSource.TryGetValue(name, out values))
                    {
                        // A data source name is repeated once per value. For example, two CEL
                        // paths give two CelFiles.CEL= lines, and an empty list writes nothing for
                        // that name.
                        lines.AddRange(values.Select(v => name + "=" + v));
                    }
                    else
                    {
                        // Aborts the whole file before it is opened; WriteStepFile returns false
                        // with this message in ErrorMsg.
                        throw new InvalidDataException(String.Format("The parameter {0} of {1} has no value.", name,
                                                                     Path.GetFileName(templateName)));
                    }
                }
                return lines;
            });
        }

        /// <summary>
        /// APT jobs get the APT analysis parameters; other jobs their config file, the workflow parameters,
        /// the metadata and every data source list, one line per item.
        /// </summary>
        public Boolean CreateWFStepFile(JobItem jobItem, IWorkflowStepParameters wfParams, String paramFile)
        {
            return WriteStepFile(wfParams, paramFile, () =>
            {
                // APT and APT2 jobs write only AptAnalysisParams; jobItem.JobParams and the other
                // dictionaries are not used for them.
                if (jobItem.JobType == IxmelorResource.APTJobType || jobItem.JobType == IxmelorResource.APT2JobType)
                {
                    // rollback deletes it
                    wfParams.APTParamFile = paramFile;
                    // Set before the write, so the path is recorded even when writing then fails.
                    return Lines(wfParams.AptAnalysisParams);
                }

                List<String> lines = new List<String>();
                // config-file comes first, and only when the job names one.
                if (!String.IsNullOrEmpty(jobItem.JobParams))
                {
                    lines.Add("config-file=" + jobItem.JobParams);
                }
                // Blocks follow in a fixed order: WorkflowParams, MetaData, then each data source.
                // Within a block, the dictionary's own order decides.
                lines.AddRange(Lines(wfParams.WorkflowParams));
                lines.AddRange(Lines(wfParams.MetaData));
                foreach (KeyValuePair<String, List<String>> source in wfParams.DataSource)
                {
                    lines.AddRange(source.Value.Select(v => source.Key + "=" + v));
                }
                return lines;
            });
        }

        static IEnumerable<String> Lines(Dictionary<String, String> parameters)
        {
            return parameters.Select(p => p.Key + "=" + p.Value);
        }

        static Boolean WriteStepFile(IWorkflowStepParameters wfParams, String paramFile, Func<IEnumerable<String>> lines)
        {
            try
            {
                // lines() is evaluated before the file is opened, so a template list that throws
                // leaves no file. The APT branch returns a lazy sequence that is enumerated during
                // the write.
                File.WriteAllLines(paramFile, lines());
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is kept; callers see false and read wfParams.ErrorMsg.
                wfParams.ErrorMsg = ex.Message;
                return false;
            }
        }
    }
}
