// The README's example: plays the part of the product's application, which subclasses WorkflowCreationManager
// and registers the framework's components, and creates one workflow run from the CEL files it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Utilities;
using Zensaro.Core.Common;
using Zensaro.Data;
using Zensaro.Data.DataAccess;
using Zensaro.WorkflowFramework;

/// <summary>
/// Each hook override returns true, so none of them reports a failure to the base class; only the
/// pre-workflow hook does anything visible.
/// </summary>
class ExampleManager : WorkflowCreationManager
{
    /// <summary>
    /// Both folders come from the base class's step parameters. They are printed after creation and
    /// checked for existence after rollback.
    /// </summary>
    public string WorkFolder { get { return WFStepParams.WorkflowFolder; } }
    public string TempFolder { get { return WFStepParams.TempFolder; } }

    protected override bool OnVerification() { return true; }
    protected override bool OnSetWorkflowParameters() { return true; }
    protected override bool OnPostCreateWorkflow() { return true; }

    /// <summary>
    /// In the example script only CheckLibrary has PreWorkflow set.
    /// </summary>
    protected override bool OnRunPreWorkflowJobs(List<JobItem> preWorkflowJobs)
    {
        foreach (JobItem job in preWorkflowJobs)
        {
            Console.WriteLine("Pre-workflow job: {0} ({1})", job.JobName, job.JobType);
        }
        return true;
    }
}

static class Program
{
    /// <summary>
    /// Deleting first means every run starts from a fresh database. The schema from
    /// WorkflowSchema.sql next to the executable and the extra SQL run as one command text. Pooling
    /// is off so that disposing the connection releases the file.
    /// </summary>
    static string Database(string folder, string name, string sql)
    {
        string path = Path.Combine(folder, name);
        File.Delete(path);
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
        {
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "WorkflowSchema.sql")) + sql;
            command.ExecuteNonQuery();
        }
        return path;
    }

    /// <summary>
    /// Takes the arguments two at a time as key and value, so ("A", "1", "B", "2") gives two
    /// INSERTs; with an odd count the last argument is dropped because the division truncates.
    /// </summary>
    static string Settings(params string[] pairs)
    {
        return string.Concat(Enumerable.Range(0, pairs.Length / 2)
            .Select(i => string.Format("INSERT INTO Settings VALUES ('{0}', '{1}');", pairs[2 * i], pairs[2 * i + 1])));
    }

    static int Main(string[] args)
    {
        // The flag may appear anywhere, and removing it keeps the positions fixed: work folder,
        // array type, then CEL files.
        bool rollback = args.Contains("--rollback");
        args = args.Where(a => a != "--rollback").ToArray();
        // At least one CEL file is required. Exit code 2 means usage, 1 means creation failed and
        // 0 means success.
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: CreateWorkflow <work folder> <array type> <CEL file>... [--rollback]");
            return 2;
        }
        string root = Directory.CreateDirectory(args[0]).FullName;
        // Creates the named subfolder under the root if needed and returns its full path.
        Func<string, string> folder = name => Directory.CreateDirectory(Path.Combine(root, name)).FullName;
        string library = folder("library");

        // Registrations come before the manager is created. The four job types of the script each
        // get their own parameter-file creator key.
        DIContainer.Register<ILogger>(IxmelorResource.TextLoggerKey, () => new TextLogger(Path.Combine(root, "workflow.log")));
        DIContainer.Register<IWorkflowHistoryDataAccess>(IxmelorResource.WFHistoryKey, () => new WorkflowHistoryDataAccess());
        foreach (string jobType in new[] { "CheckLibrary", IxmelorResource.APTJobType, "CytoSummary", "DeleteWorkflow" })
        {
            DIContainer.Register<IWFStepParamFileCreator>(jobType, () => new WFStepParamFileCreator());
        }

        string systemConfig = Database(root, "system.db", Settings(
            IxmelorResource.ConfigProductNameKey, "Zensaro Suite", IxmelorResource.ConfigProductVersionKey, "4.1",
            IxmelorResource.ConfigProgramCompanyKey, "Zensaro", IxmelorResource.ConfigIntendedUseKey, "RUO",
            IxmelorResource.ConfigTempPathKey, folder("temp"), IxmelorResource.ConfigLocalWorkFolderKey, folder("work"),
            IxmelorResource.ConfigLogPathKey, folder("log")));
        string userSettings = Database(root, "usersettings.db", Settings(
            IxmelorResource.ConfigQCHistoryPathKey, folder("qchistory"), IxmelorResource.WorkFlowLibraryFilePath, library));
        // Only the path of workflows.db is recorded here; this program does not create that file.
        string awConfig = Database(root, "awconfig.db", Settings(
            IxmelorResource.ConfigWorkflowDBKey, Path.Combine(root, "workflows.db")));
        // Four jobs run in Sequence order: CheckLibrary is the pre-workflow job and DeleteRun is
        // marked as the delete-workflow job. The Constants row turns the progress bar on.
        string script = Database(root, "CytoScan.workflow.db",
            "INSERT INTO Jobs (Sequence, JobName, JobType, ExecutableName, JobParams, PreWorkflow, DeleteWorkflow) VALUES " +
            "(1, 'CheckLibrary', 'CheckLibrary', 'check-library', NULL, 1, 0), " +
            "(2, 'CopyNumber', 'APT', 'apt-copynumber-cyto', 'CytoScanHD.apt.xml', 0, 0), " +
            "(3, 'Summary', 'CytoSummary', 'cyto-summary', 'summary.cfg', 0, 0), " +
            "(4, 'DeleteRun', 'DeleteWorkflow', 'delete-workflow', NULL, 0, 1); " +
            "INSERT INTO Constants VALUES (1);");

        // An input column, stored with the full path and matched to the .CEL extension.
        InputColumn cel = new InputColumn
        {
            ColumnName = "CelFiles", DisplayName = "CEL files", ColumnType = ColumnType.Input,
            PathOption = PathOption.FullPath, Extensions = new[] { ".CEL" }
        };
        InputColumn result = new InputColumn
        {
            ColumnName = "Results", DisplayName = "Result files", ColumnType = ColumnType.Output,
            PathOption = PathOption.FileName, Extensions = new[] { ".CYCHP" }
        };
        // Cells hold paths without their extension, so a trailing .CEL is removed whatever its
        // case. For example, data/a.cel becomes the absolute path ending in data/a in CelFiles and
        // "a" in Results.
        InputRow[] rows = args.Skip(2).Select(file =>
        {
            string path = Path.GetFullPath(file);
            if (path.EndsWith(".CEL", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(0, path.Length - 4);
            }
            InputRow row = new InputRow();
            row[cel] = path;
            row[result] = Path.GetFileName(path);
            return row;
        }).ToArray();
        InputTable table = new InputTable { Columns = new[] { cel, result }, Rows = rows };

        CytoInputParameters input = new CytoInputParameters(args[1], "CopyNumber", "Example", library, script, awConfig,
            systemConfig, userSettings, Path.Combine(library, "CytoScanHD.annot.db"), table, folder("output"), null)
        {
            SubmitDate = DateTime.Now
        };
        AnalysisWorkflowData data = new AnalysisWorkflowData();
        ExampleManager manager = new ExampleManager();
        // Fills data and the manager's folders, and reports success as a bool.
        bool created = manager.CreateWorkflow(input, data);

        Console.WriteLine("Created: {0}", created);
        // Errors and warnings are printed whether or not creation succeeded.
        if (!string.IsNullOrEmpty(manager.ErrMsg))
        {
            Console.WriteLine("Error: {0}", manager.ErrMsg);
        }
        foreach (string warning in manager.WarningMsg)
        {
            Console.WriteLine("Warning: {0}", warning);
        }
        if (created)
        {
            Console.WriteLine("WorkflowId: {0}", data.WorkflowId);
            Console.WriteLine("Copied script: {0}", data.WorkflowScript);
            Console.WriteLine("Work folder: {0}", manager.WorkFolder);
            Console.WriteLine("Temp folder: {0}", manager.TempFolder);
        }
        Console.WriteLine("Progress bar: {0}", manager.GetAllowProgressbar(script));

        // Rollback is attempted only after a successful creation. The three printed checks show
        // whether the copied script, work folder and temp folder still exist.
        if (created && rollback)
        {
            manager.UserRollbackWorkflow();
            Console.WriteLine("Rolled back. Copied script exists: {0}; work folder exists: {1}; temp folder exists: {2}",
                              File.Exists(data.WorkflowScript), Directory.Exists(manager.WorkFolder),
                              Directory.Exists(manager.TempFolder));
        }
        return created ? 0 : 1;
    }
}
