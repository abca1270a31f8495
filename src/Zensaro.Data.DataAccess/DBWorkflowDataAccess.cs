/*
 * Works on one workflow script database, whose path is given through Initialize and must be set
 * before any other call. Read methods return jobs, constants and support-file names ordered by
 * Sequence. SetActiveAnalysis narrows the main job list to one analysis. CreateWorkflowInstance,
 * CreateWorkflow and SetDataFiles write the run, its id and its table cells.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Microsoft.Data.Sqlite;
using Zensaro.WorkflowFramework;

namespace Zensaro.Data.DataAccess
{
    /// <summary>
    /// Reads a workflow script (WorkflowSchema.sql) and records a run in its copy.
    /// </summary>
    public class DBWorkflowDataAccess
    {
        /// <summary>
        /// The column order here matches the indices read in GetJobItems.
        /// </summary>
        private const string JobColumns = "SELECT JobName, JobType, ExecutableName, JobParams, DeleteWorkflow FROM Jobs WHERE ";
        private string _database;
        private string _activeAnalysis;

        public bool Initialized
        {
            get { return _database != null; }
        }

        /// <summary>
        /// A missing DBName key gives null, which File.Exists treats as not found, so it throws. In
        /// that case _database stays unset and Initialized stays false.
        /// </summary>
        public void Initialize(NameValueCollection nvc)
        {
            string database = nvc[DBWorkflowResource.DBNVColumnName];
            if (!File.Exists(database))
            {
                throw new FileNotFoundException("The workflow script was not found.", database);
            }
            _database = database;
        }

        /// <summary>
        /// The run's jobs in order: those of the active analysis and those of none.
        /// </summary>
        public bool GetJobItemsForWorkflow(out List<JobItem> jobItems)
        {
            // Pre-workflow jobs are left out, and jobs with a null or empty Analysis are always
            // included. For Program's script this gives CopyNumber, Summary and DeleteRun, in that
            // order. Until SetActiveAnalysis succeeds, the analysis value passed is null.
            jobItems = GetJobItems("PreWorkflow = 0 AND (Analysis IS NULL OR Analysis = '' OR Analysis = $0)",
                                   _activeAnalysis);
            return true;
        }

        public bool GetPreWorkflowJobItems(out List<JobItem> jobItems)
        {
            // Any non-zero PreWorkflow counts; in Program's script that is only CheckLibrary.
            jobItems = GetJobItems("PreWorkflow <> 0");
            return true;
        }

        public void GetWorkflowConstants(ref List<WorkflowConstant> constants)
        {
            // Appends to the caller's list, one entry per Constants row. Program's script stores
            // 1, which reads as AllowProgressbar true.
            constants.AddRange(SqliteDatabase.Query(_database,
                                                    r => new WorkflowConstant { AllowProgressbar = r.GetBoolean(0) },
                                                    "SELECT AllowProgressbar FROM Constants"));
        }

        /// <summary>
        /// The support file stored under the key; the name is left as it was when the script has none.
        /// </summary>
        public void GetSupportFileName(ref string fileName, string key)
        {
            List<string> names = SqliteDatabase.Query(_database, r => r.GetString(0),
                                                      "SELECT FileName FROM SupportFiles WHERE Key = $0", key);
            // With several matching rows, the first returned is used.
            if (names.Count > 0)
            {
                fileName = names[0];
            }
        }

        public bool SetActiveAnalysis(string analysis)
        {
            // Returns false when no job names the analysis, and then the active analysis keeps its
            // previous value.
            if (SqliteDatabase.Query(_database, r => r.GetInt64(0), "SELECT COUNT(*) FROM Jobs WHERE Analysis = $0",
                                     analysis)[0] == 0)
            {
                return false;
            }
            _activeAnalysis = analysis;
            return true;
        }

        public bool CreateWorkflowInstance(string workflowShortName, string programName, string appId,
                                           List<JobItem> jobItems)
        {
            // The run row and its job rows are written in one transaction. If an exception escapes
            // before Commit, disposing the transaction rolls back, so no run is left without its
            // jobs. Exceptions are not caught here, and true comes only after the commit.
            using (SqliteConnection connection = SqliteDatabase.Open(_database, false))
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                SqliteDatabase.Command(connection,
                                       "INSERT INTO WorkflowRun (ShortName, ProgramName, ApplicationId) VALUES ($0, $1, $2)",
                                       workflowShortName, programName, appId).ExecuteNonQuery();
                for (int i = 0; i < jobItems.Count; i++)
                {
                    // The first value is the zero-based position in the list, not the script's
                    // Sequence.
                    SqliteDatabase.Command(connection, "INSERT INTO RunJobs VALUES ($0, $1, $2, $3, $4)", i,
                                           jobItems[i].JobName, jobItems[i].JobType, jobItems[i].ExecutableName,
                                           jobItems[i].JobParams).ExecuteNonQuery();
                }
                transaction.Commit();
            }
            return true;
        }

        public void CreateWorkflow(string workflowId, string workflowShortName)
        {
            // Every run row with this short name gets the id; with no such row nothing changes.
            SqliteDatabase.Execute(_database, false, "UPDATE WorkflowRun SET WorkflowId = $0 WHERE ShortName = $1",
                                   workflowId, workflowShortName);
        }

        /// <summary>
        /// Stores every cell of the table: its row, column name and value.
        /// </summary>
        public bool SetDataFiles(InputTable table)
        {
            // Writes one row per cell, so 3 CEL files with 2 columns give 6 rows. An unset cell is
            // stored as its null value.
            try
            {
                using (SqliteConnection connection = SqliteDatabase.Open(_database, false))
                using (SqliteTransaction transaction = connection.BeginTransaction())
                {
                    for (int i = 0; i < table.Rows.Length; i++)
                    {
                        foreach (InputColumn column in table.Columns)
                        {
                            SqliteDatabase.Command(connection, "INSERT INTO DataFiles VALUES ($0, $1, $2)", i,
                                                   column.ColumnName, table.Rows[i][column]).ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
                return true;
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        List<JobItem> GetJobItems(string condition, params object[] values)
        {
            // ExecutableName and JobParams may be NULL and read as null, while JobName and JobType
            // are read with GetString and must hold text.
            return SqliteDatabase.Query(_database, r => new JobItem
            {
                JobName = r.GetString(0),
                JobType = r.GetString(1),
                ExecutableName = r[2] as string,
                JobParams = r[3] as string,
                IsDeleteWorkflowJob = r.GetBoolean(4)
            }, JobColumns + condition + " ORDER BY Sequence", values);
        }
    }
}
