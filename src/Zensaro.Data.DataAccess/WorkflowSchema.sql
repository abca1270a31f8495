-- The tables of the workflow framework's SQLite databases, in their plainest form.

-- Workflow script: its jobs in run order. A job of no analysis (NULL) belongs to every run.
CREATE TABLE IF NOT EXISTS Jobs (
    Sequence       INTEGER PRIMARY KEY,
    JobName        TEXT NOT NULL,
    JobType        TEXT NOT NULL,
    ExecutableName TEXT,
    JobParams      TEXT,
    PreWorkflow    INTEGER NOT NULL DEFAULT 0,
    DeleteWorkflow INTEGER NOT NULL DEFAULT 0,
    Analysis       TEXT
);
CREATE TABLE IF NOT EXISTS Constants (AllowProgressbar INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS SupportFiles (Key TEXT PRIMARY KEY, FileName TEXT NOT NULL);

-- Filled in the copy of the script that records a run: the run, its jobs and its data files.
CREATE TABLE IF NOT EXISTS WorkflowRun (WorkflowId TEXT, ShortName TEXT NOT NULL, ProgramName TEXT, ApplicationId TEXT);
CREATE TABLE IF NOT EXISTS RunJobs (Sequence INTEGER NOT NULL, JobName TEXT, JobType TEXT, ExecutableName TEXT, JobParams TEXT);
CREATE TABLE IF NOT EXISTS DataFiles (RowIndex INTEGER NOT NULL, ColumnName TEXT NOT NULL, Value TEXT);

-- Configuration databases (system configuration, AW user settings, AW configuration).
CREATE TABLE IF NOT EXISTS Settings (Key TEXT PRIMARY KEY, Value TEXT);
