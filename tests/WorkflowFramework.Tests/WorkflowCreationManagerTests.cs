/*
 * End-to-end tests of workflow creation through TestManager and a throwaway Workspace. Each test
 * builds a fresh folder of databases, a script and CEL files, runs CreateWorkflow, and checks the
 * files, folders and database rows it leaves. Success cases check the copied script, its RunJobs
 * and DataFiles rows, the step files and the history row. Failure cases check the error message
 * and, through AssertNothingLeft, that the run was rolled back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilities;
using Xunit;
using Zensaro.WorkflowFramework;
using Zensaro.WorkflowFramework.Properties;

namespace WorkflowFramework.Tests
{
    public class WorkflowCreationManagerTests
    {
        /// <summary>
        /// Run name Run1 joined with the fixed SubmitDate that Workspace.Parameters sets, written
        /// as date and time digits; expected paths below are built from it.
        /// </summary>
        const string ShortName = "Run1_20261210_123015";

        /// <summary>
        /// ErrMsg is the assertion message, so a wrong result shows the manager's reason.
        /// paramValues pass to Workspace.Parameters unchanged.
        /// </summary>
        static TestManager Create(Workspace ws, AnalysisWorkflowData data, bool expected,
                                  Dictionary<string, string> paramValues = null)
        {
            TestManager manager = new TestManager();
            Assert.True(expected == manager.CreateWorkflow(ws.Parameters(paramValues), data), manager.ErrMsg);
            return manager;
        }

        /// <summary>
        /// Checks a rollback: the log, work and temp folders are empty, and the history database
        /// either does not exist or has no Workflows rows.
        /// </summary>
        static void AssertNothingLeft(Workspace ws)
        {
            Assert.Empty(Directory.GetFileSystemEntries(ws.LogPath));
            Assert.Empty(Directory.GetFileSystemEntries(ws.WorkPath));
            Assert.Empty(Directory.GetFileSystemEntries(ws.TempPath));
            // A run that fails early may never create the history database, so a missing file also
            // passes.
            Assert.True(!File.Exists(ws.HistoryDb) || !Workspace.Query(ws.HistoryDb, "SELECT * FROM Workflows").Any());
        }

        [Fact]
        public void CreatesARun()
        {
            using (Workspace ws = new Workspace())
            {
                AnalysisWorkflowData data = new AnalysisWorkflowData();
                TestManager manager = Create(ws, data, true);

                // The script copy and the APT step file sit in the log folder, named from
                // ShortName. The other step files go into the run's own work folder.
                string copy = Path.Combine(ws.LogPath, ShortName + ".Cyto.workflow.db");
                string workFolder = Path.Combine(ws.WorkPath, ShortName);
                string aptFile = Path.Combine(ws.LogPath, ShortName + ".Cyto.workflow.CopyNumber.params");
                string summaryFile = Path.Combine(workFolder, "Summary.params");
                string deleteFile = Path.Combine(workFolder, "DeleteRun.params");
                Assert.Equal(copy, data.WorkflowScript);
                Assert.Equal(new[] { data.WorkflowId }, Workspace.Query(copy, "SELECT WorkflowId FROM WorkflowRun"));
                // CheckLibrary is not in RunJobs. Each executable is resolved against the test
                // binaries' folder, and each JobParams holds that step's file path.
                Assert.Equal(new[]
                {
                    "CopyNumber|" + AppContext.BaseDirectory + "apt-copynumber-cyto|" + aptFile,
                    "Summary|" + AppContext.BaseDirectory + "cyto-summary|" + summaryFile,
                    "DeleteRun|" + AppContext.BaseDirectory + "delete-workflow|" + deleteFile
                }, Workspace.Query(copy, "SELECT JobName || '|' || ExecutableName || '|' || JobParams FROM RunJobs ORDER BY Sequence"));

                string[] apt = File.ReadAllLines(aptFile);
                // The APT job's JobParams is resolved in the library as config-file, and out-dir
                // points at the run's work folder.
                Assert.Contains("config-file=" + Path.Combine(ws.Library, "cyto.apt.xml"), apt);
                Assert.Contains("out-dir=" + workFolder, apt);
                string[] summary = File.ReadAllLines(summaryFile);
                // config-file must be the first line, as the non-template overload writes it
                // first.
                Assert.Equal("config-file=" + Path.Combine(ws.Library, "summary.cfg"), summary[0]);
                Assert.Contains("program-name=Zensaro Suite", summary);
                // Each CEL path becomes its own CelFiles.CEL line, and each result file lands in
                // the work folder with the .CYCHP extension.
                Assert.Contains("CelFiles.CEL=" + Path.Combine(ws.Root, "Sample2.CEL"), summary);
                Assert.Contains("Results.CYCHP=" + Path.Combine(workFolder, "Sample2.CYCHP"), summary);
                Assert.True(File.Exists(deleteFile));

                // Result entries use the FileName path option and are stored with the output
                // folder prefixed and no extension.
                Assert.Equal(new[] { Path.Combine(ws.Output, "Sample1"), Path.Combine(ws.Output, "Sample2") },
                             Workspace.Query(copy, "SELECT Value FROM DataFiles WHERE ColumnName = 'Results' ORDER BY RowIndex"));
                Assert.True(Directory.Exists(workFolder));
                Assert.True(Directory.Exists(Path.Combine(ws.TempPath, ShortName)));
                // The history row links the script copy to the DeleteRun step file.
                Assert.Equal(new[] { copy + "|" + deleteFile },
                             Workspace.Query(ws.HistoryDb, "SELECT WorkflowPath || '|' || DeleteWorkflowParamFile FROM Workflows"));
                // CheckLibrary is marked PreWorkflow in the script, so it reaches
                // OnRunPreWorkflowJobs instead of RunJobs.
                Assert.Equal("CheckLibrary", Assert.Single(manager.PreWorkflowJobs).JobName);
            }
        }

        [Fact]
        public void ARunOfOneAnalysisLeavesOutTheJobsOfAnother()
        {
            // Jobs tagged with an Analysis are kept only when it matches the analysis parameter;
            // untagged jobs stay.
            const string jobs = "INSERT INTO Jobs (Sequence, JobName, JobType, Analysis) VALUES " +
                                "(5, 'SomaticCalls', 'CytoSummary', 'somatic'), (6, 'CopyNumberCalls', 'CytoSummary', 'copynumber');";
            using (Workspace ws = new Workspace(jobs))
            {
                AnalysisWorkflowData data = new AnalysisWorkflowData();
                Create(ws, data, true, new Dictionary<string, string> { { "analysis", "copynumber" } });
                Assert.Equal(new[] { "CopyNumber", "Summary", "DeleteRun", "CopyNumberCalls" },
                             Workspace.Query(data.WorkflowScript, "SELECT JobName FROM RunJobs ORDER BY Sequence"));
            }
            // An analysis that matches neither tagged job fails the run, and the run is rolled
            // back.
            using (Workspace ws = new Workspace(jobs))
            {
                Create(ws, new AnalysisWorkflowData(), false, new Dictionary<string, string> { { "analysis", "methylation" } });
                AssertNothingLeft(ws);
            }
        }

        [Fact]
        public void AnUnregisteredJobTypeRollsTheRunBack()
        {
            // Unregistered has no IWFStepParamFileCreator registered in TestManager's static
            // constructor.
            using (Workspace ws = new Workspace("INSERT INTO Jobs (Sequence, JobName, JobType) VALUES (5, 'Mystery', 'Unregistered');"))
            {
                TestManager manager = Create(ws, new AnalysisWorkflowData(), false);
                // The user sees only the general message; the specific BadJobType reason goes to
                // the shared log file.
                Assert.Equal(Resources.WorkflowNotCreated, manager.ErrMsg);
                Assert.Contains(Resources.BadJobType, File.ReadAllText(TestManager.LogFile));
                AssertNothingLeft(ws);
            }
        }

        [Fact]
        public void AMissingConfigurationDatabaseFailsTheRun()
        {
            using (Workspace ws = new Workspace())
            {
                // Without the system database, loading the configuration fails, and the run must
                // not recreate the file.
                File.Delete(ws.SystemConfig);
                TestManager manager = Create(ws, new AnalysisWorkflowData(), false);
                Assert.Equal(string.Format(IxmelorResource.ConfigurationDBError, ws.SystemConfig), manager.ErrMsg);
                Assert.False(File.Exists(ws.SystemConfig));
                AssertNothingLeft(ws);
            }
        }

        [Fact]
        public void ANameOverTheMaximumLengthFailsTheRun()
        {
            using (Workspace ws = new Workspace())
            {
                TestManager manager = new TestManager();
                // A 50-character name is over the limit, so it fails before anything is written.
                Assert.False(manager.CreateWorkflow(ws.Parameters(name: new string('R', 50)), new AnalysisWorkflowData()));
                Assert.Equal(Resources.WorkflowNameTooLong, manager.ErrMsg);
                AssertNothingLeft(ws);

                // a result file name over the limit fails after the script was copied, and rolls the copy back
                Assert.False(new TestManager().CreateWorkflow(ws.Parameters(sample: new string('S', 76)), new AnalysisWorkflowData()));
                AssertNothingLeft(ws);
            }
        }

        [Fact]
        public void UserRollbackRemovesACreatedRun()
        {
            using (Workspace ws = new Workspace())
            {
                TestManager manager = Create(ws, new AnalysisWorkflowData(), true);
                // Undoing a successful run must leave the same empty state as a failed one.
                manager.UserRollbackWorkflow();
                AssertNothingLeft(ws);
            }
        }

        [Fact]
        public void TheProgressBarFollowsTheScriptsConstant()
        {
            using (Workspace ws = new Workspace())
            {
                Assert.True(new TestManager().GetAllowProgressbar(ws.Script));
                // A new manager is created each time, so the second call reads the changed
                // constant.
                Workspace.Execute(ws.Script, "UPDATE Constants SET AllowProgressbar = 0");
                Assert.False(new TestManager().GetAllowProgressbar(ws.Script));
            }
        }

        [Fact]
        public void StepFilesHoldJustTheTemplatesNames()
        {
            // Registers a template for the script. Summary.params then holds only the template's
            // names, in template order.
            using (Workspace ws = new Workspace("INSERT INTO SupportFiles VALUES ('workflowstep_template_file', 'steps.template');"))
            {
                string template = Path.Combine(ws.Library, "steps.template");
                // The three names come from different sources; CelFiles.CEL is a data source and
                // expands to one line per CEL file.
                File.WriteAllLines(template, new[] { "outputFolder", "program-name", "CelFiles.CEL" });
                Create(ws, new AnalysisWorkflowData(), true);
                Assert.Equal(new[]
                {
                    "outputFolder=" + ws.Output, "program-name=Zensaro Suite",
                    "CelFiles.CEL=" + Path.Combine(ws.Root, "Sample1.CEL"), "CelFiles.CEL=" + Path.Combine(ws.Root, "Sample2.CEL")
                }, File.ReadAllLines(Path.Combine(ws.WorkPath, ShortName, "Summary.params")));

                // A name no dictionary holds fails the run; the error starts with WFStepError and
                // includes the creator's message naming the parameter.
                File.AppendAllLines(template, new[] { "no-such-parameter" });
                TestManager manager = Create(ws, new AnalysisWorkflowData(), false);
                Assert.StartsWith(Resources.WFStepError, manager.ErrMsg);
                Assert.Contains("no-such-parameter", manager.ErrMsg);
            }
        }
    }
}
