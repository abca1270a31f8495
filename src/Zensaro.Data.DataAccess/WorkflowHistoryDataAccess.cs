/*
 * Keeps a record of each workflow run in a SQLite Workflows table through SqliteDatabase.
 * Initialize must run first: it reads the database path from the collection and creates the table
 * if it is absent, since later inserts and deletes open without create. Submit dates are stored as
 * round-trip "o" strings, so RemoveWorkflow matches only a record whose date formats to identical
 * text, Kind and ticks included.
 */
using System;
using System.Collections.Specialized;

namespace Zensaro.Data.DataAccess
{
    public interface IWorkflowHistoryDataAccess
    {
        void Initialize(NameValueCollection nvc);
        void InsertWorkflow(WorkflowItem workflowItem);
        void RemoveWorkflow(DateTime submitDate);
    }

    /// <summary>
    /// The analysis workflow (history) database: one record a run, keyed by its submit date.
    /// </summary>
    public class WorkflowHistoryDataAccess : IWorkflowHistoryDataAccess
    {
        private string _database;

        public void Initialize(NameValueCollection nvc)
        {
            _database = nvc[DBWorkflowResource.DBNVColumnName];
            SqliteDatabase.Execute(_database, true,
                                   "CREATE TABLE IF NOT EXISTS Workflows (WorkflowName TEXT, SubmitDate TEXT NOT NULL, " +
                                   "WorkflowPath TEXT, WorkflowShortName TEXT, WorkflowDisplayName TEXT, DeleteWorkflowParamFile TEXT)");
        }

        public void InsertWorkflow(WorkflowItem workflowItem)
        {
            // Values bind in the column order of the CREATE TABLE, so $0 to $5 must follow that
            // order.
            SqliteDatabase.Execute(_database, false, "INSERT INTO Workflows VALUES ($0, $1, $2, $3, $4, $5)",
                                   workflowItem.WorkflowName, workflowItem.SubmitDate.ToString("o"),
                                   workflowItem.WorkflowPath, workflowItem.WorkflowShortName,
                                   workflowItem.WorkflowDisplayName, workflowItem.DeleteWorkflowParamFile);
        }

        public void RemoveWorkflow(DateTime submitDate)
        {
            SqliteDatabase.Execute(_database, false, "DELETE FROM Workflows WHERE SubmitDate = $0", submitDate.ToString("o"));
        }
    }
}
