/*
 * Test fixture in two parts. TestManager subclasses WorkflowCreationManager with hooks that all
 * return true and registers the logger, history access and step file creators an application would
 * register. Workspace builds a temp folder holding SQLite configuration databases, a four-job
 * workflow script and CEL files in Calvin binary form. Each database is made from
 * WorkflowSchema.sql beside the test binaries plus inserted rows, and Parameters ties them into
 * the CytoInputParameters a test passes to CreateWorkflow. Dispose deletes the whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;
using Utilities;
using Zensaro.Core.Common;
using Zensaro.Data;
using Zensaro.Data.DataAccess;
using Zensaro.WorkflowFramework;

namespace WorkflowFramework.Tests
{
    /// <summary>
    /// The caller's part: the four hooks, and the components registered as an application registers them.
    /// </summary>
    class TestManager : WorkflowCreationManager
    {
        /// <summary>
        /// One log file in the system temp folder shared by all tests, which search it for text; it
        /// is appended to, not cleared.
        /// </summary>
        public static readonly string LogFile = Path.Combine(Path.GetTempPath(), "workflowframework-tests.log");
        /// <summary>
        /// Set by OnRunPreWorkflowJobs; it stays null if that hook never ran.
        /// </summary>
        public List<JobItem> PreWorkflowJobs;

        /// <summary>
        /// A static constructor runs once per process, before the first TestManager, so the
        /// registrations are shared by every test.
        /// </summary>
        static TestManager()
        {
            DIContainer.Register<ILogger>(IxmelorResource.TextLoggerKey, () => new TextLogger(LogFile));
            DIContainer.Register<IWorkflowHistoryDataAccess>(IxmelorResource.WFHistoryKey, () => new WorkflowHistoryDataAccess());
            // Only these three job types get a creator. CheckLibrary runs before the workflow, and
            // a type such as Unregistered has none, which the rollback test relies on.
            foreach (string jobType in new[] { IxmelorResource.APTJobType, "CytoSummary", "DeleteWorkflow" })
            {
                DIContainer.Register<IWFStepParamFileCreator>(jobType, () => new WFStepParamFileCreator());
            }
        }

        protected override bool OnVerification() { return true; }
        protected override bool OnSetWorkflowParameters() { return true; }
        protected override bool OnPostCreateWorkflow() { return true; }

        /// <summary>
        /// Keeps the list so tests can assert which jobs ran before the workflow.
        /// </summary>
        protected override bool OnRunPreWorkflowJobs(List<JobItem> preWorkflowJobs)
        {
            PreWorkflowJobs = preWorkflowJobs;
            return true;
        }
    }

    /// <summary>
    /// A folder with the configuration databases, a workflow script and CEL files, all made from the shipped schema.
    /// </summary>
    sealed class Workspace : IDisposable
    {
        /// <summary>
        /// Written into each CEL file's parent header and passed to verification as the expected
        /// type.
        /// </summary>
        public const string ArrayType = "CytoScanHD_Array";
        public readonly string Root, Library, QcHistory, Output, LogPath, TempPath, WorkPath;
        public readonly string SystemConfig, UserSettings, AWConfig, HistoryDb, Script;

        public Workspace(string scriptSql = "")
        {
            // A new unique temp folder for each Workspace, so tests share no files; every path
            // below lies inside it.
            Root = Directory.CreateTempSubdirectory("wf-test").FullName;
            Library = Folder("library");
            QcHistory = Folder("qchistory");
            Output = Folder("output");
            LogPath = Folder("log");
            TempPath = Folder("temp");
            WorkPath = Folder("work");
            HistoryDb = Path.Combine(Root, "history.db");
            // Points the manager's temp, work and log paths into this workspace, which lets
            // AssertNothingLeft inspect them.
            SystemConfig = Database("system.db", Settings(IxmelorResource.ConfigProductNameKey, "Zensaro Suite",
                IxmelorResource.ConfigProductVersionKey, "4.1", IxmelorResource.ConfigProgramCompanyKey, "Zensaro",
                IxmelorResource.ConfigIntendedUseKey, "RUO", IxmelorResource.ConfigTempPathKey, TempPath,
                IxmelorResource.ConfigLocalWorkFolderKey, WorkPath, IxmelorResource.ConfigLogPathKey, LogPath));
            UserSettings = Database("usersettings.db", Settings(IxmelorResource.ConfigQCHistoryPathKey, QcHistory,
                IxmelorResource.WorkFlowLibraryFilePath, Library));
            // Only names the history database path; the file is created by the manager.
            AWConfig = Database("awconfig.db", Settings(IxmelorResource.ConfigWorkflowDBKey, HistoryDb));
            // Four jobs: CheckLibrary marked PreWorkflow, CopyNumber of type APT, Summary, and
            // DeleteRun marked DeleteWorkflow. The Constants row of 1 allows the progress bar, and
            // scriptSql appends test-specific rows.
            Script = Database("Cyto.workflow.db",
                "INSERT INTO Jobs (Sequence, JobName, JobType, ExecutableName, JobParams, PreWorkflow, DeleteWorkflow) VALUES " +
                "(1, 'CheckLibrary', 'CheckLibrary', 'check-library', NULL, 1, 0), " +
                "(2, 'CopyNumber', 'APT', 'apt-copynumber-cyto', 'cyto.apt.xml', 0, 0), " +
                "(3, 'Summary', 'CytoSummary', 'cyto-summary', 'summary.cfg', 0, 0), " +
                "(4, 'DeleteRun', 'DeleteWorkflow', 'delete-workflow', NULL, 0, 1); " +
                "INSERT INTO Constants VALUES (1); " + scriptSql);
        }

        string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
        }

        /// <summary>
        /// Reads arguments in key, value order, one INSERT per pair; an odd count throws at pairs[i
        /// + 1].
        /// </summary>
        static string Settings(params string[] pairs)
        {
            StringBuilder sql = new StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                sql.AppendFormat("INSERT INTO Settings VALUES ('{0}', '{1}');", pairs[i], pairs[i + 1]);
            }
            return sql.ToString();
        }

        string Database(string name, string sql)
        {
            string path = Path.Combine(Root, name);
            // Schema and rows run as one batch on a new file.
            Execute(path, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "WorkflowSchema.sql")) + sql);
            return path;
        }

        public static void Execute(string database, string sql)
        {
            // Pooling=False closes the file when the connection is disposed, so the tests and
            // Dispose can delete or replace it.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + database + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        public static List<string> Query(string database, string sql)
        {
            List<string> values = new List<string>();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + database + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Only the first column is read; Convert.ToString turns a database null
                        // into an empty string.
                        values.Add(Convert.ToString(reader[0]));
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Writes a CEL file's Calvin headers, the array type in the parent header; returns its path without .CEL.
        /// </summary>
        public string Cel(string name, string guid, string arrayType = ArrayType, string mimeType = "text/plain")
        {
            string path = Path.Combine(Root, name);
            using (BinaryWriter writer = new BinaryWriter(File.Create(path + ".CEL")))
            {
                // Magic and version bytes, then a group count and an offset that CalvinProcessor
                // reads and skips.
                writer.Write(new byte[] { 59, 1 });
                Int(writer, 1);
                Int(writer, 0);
                // The main header carries the GUID as its file identifier and no parameters. Its
                // one parent header carries the array type, and that parent has no parents.
                Header(writer, "zensaro-calvin-intensity", guid, null, null);
                Int(writer, 1);
                Header(writer, "zensaro-calvin-scan-acquisition", Guid.NewGuid().ToString(), arrayType, mimeType);
                Int(writer, 0);
            }
            return path;
        }

        static void Header(BinaryWriter writer, string dataType, string guid, string arrayType, string mimeType)
        {
            // Length-prefixed ASCII; the reader decodes the identifier as Latin1, which gives the
            // same text for ASCII.
            Bytes(writer, Encoding.ASCII.GetBytes(dataType));
            Bytes(writer, Encoding.ASCII.GetBytes(guid));
            WString(writer, "2026-12-10T12:00:00Z");
            WString(writer, "en-US");
            Int(writer, arrayType == null ? 0 : 1);
            if (arrayType != null)
            {
                WString(writer, "zensaro-array-type");
                Encoding encoding = mimeType == "text/plain" ? Encoding.BigEndianUnicode : Encoding.ASCII;
                // Two NUL characters pad the value, and ValueString trims them. For example, the
                // 16-character default plus 2 NULs is 36 bytes in UTF-16 or 18 in ASCII.
                Bytes(writer, encoding.GetBytes(arrayType + "\0\0"));
                WString(writer, mimeType);
            }
        }

        static void WString(BinaryWriter writer, string text)
        {
            // The prefix counts characters, not bytes; the reader doubles it to get the byte
            // count.
            Int(writer, text.Length);
            writer.Write(Encoding.BigEndianUnicode.GetBytes(text));
        }

        static void Bytes(BinaryWriter writer, byte[] bytes)
        {
            Int(writer, bytes.Length);
            writer.Write(bytes);
        }

        static void Int(BinaryWriter writer, int value)
        {
            // Reverses BitConverter's bytes into the big-endian order ReadInt32 reads on a
            // little-endian host, so 1 is written as 00 00 00 01.
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            writer.Write(bytes);
        }

        /// <summary>
        /// The input column holds full paths with the .CEL extension left off.
        /// </summary>
        public static readonly InputColumn CelColumn = new InputColumn
        {
            ColumnName = "CelFiles", DisplayName = "CEL files", ColumnType = ColumnType.Input,
            PathOption = PathOption.FullPath, Extensions = new[] { ".CEL" }
        };

        /// <summary>
        /// The output column holds bare file names with the .CYCHP extension left off.
        /// </summary>
        public static readonly InputColumn ResultColumn = new InputColumn
        {
            ColumnName = "Results", DisplayName = "Result files", ColumnType = ColumnType.Output,
            PathOption = PathOption.FileName, Extensions = new[] { ".CYCHP" }
        };

        /// <summary>
        /// A row a CEL file (path without extension), its result named after it.
        /// </summary>
        public static InputTable Table(params string[] cels)
        {
            InputRow[] rows = new InputRow[cels.Length];
            for (int i = 0; i < cels.Length; i++)
            {
                rows[i] = new InputRow();
                rows[i][CelColumn] = cels[i];
                // A null CEL leaves its result null too, which the missing-selection case uses.
                rows[i][ResultColumn] = cels[i] == null ? null : Path.GetFileName(cels[i]);
            }
            return new InputTable { Columns = new[] { CelColumn, ResultColumn }, Rows = rows };
        }

        /// <summary>
        /// Each call writes fresh Sample1 and sample CEL files with new GUIDs. The fixed SubmitDate
        /// keeps the run's short name predictable, and name and sample let tests push lengths past
        /// the limits.
        /// </summary>
        public CytoInputParameters Parameters(Dictionary<string, string> paramValues = null, string name = "Run1",
                                              string sample = "Sample2")
        {
            InputTable table = Table(Cel("Sample1", Guid.NewGuid().ToString()), Cel(sample, Guid.NewGuid().ToString()));
            return new CytoInputParameters(ArrayType, "CopyNumber", name, Library, Script, AWConfig, SystemConfig,
                                           UserSettings, Path.Combine(Library, "CytoScanHD.annot.db"), table, Output,
                                           null, paramValues) { SubmitDate = new DateTime(2026, 12, 10, 12, 30, 15) };
        }

        public void Dispose()
        {
            // Recursive delete removes every database, CEL file and run folder under Root.
            Directory.Delete(Root, true);
        }
    }
}
