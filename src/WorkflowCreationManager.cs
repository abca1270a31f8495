/*
 * Drives the creation of one analysis workflow run. CreateWorkflow verifies the request and
 * derives run names and folder paths from configuration. It then copies the workflow script
 * template to a per-run script database, fills data-source lists from the input table, writes one
 * parameter file per job and records the run in the workflow history database. Derived classes
 * hook in through the four abstract methods, each called at a fixed point in that sequence. The
 * step parameters, the workflow data and the open script database are filled by earlier steps and
 * read by later ones, so the steps cannot be freely reordered; a failure returns false with ErrMsg
 * set and rolls back what was created.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Zensaro.Common.Data.Configurations;
using Zensaro.Core.Common;
using Zensaro.Data;
using Zensaro.Data.DataAccess;
using Zensaro.WorkflowFramework.Properties;
using Utilities;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// An instance holds the state of a creation attempt: CreateWorkflow replaces the input and
    /// workflow data fields, but the step parameters object is created once per instance and is not
    /// reset between calls.
    /// </summary>
    public abstract class WorkflowCreationManager : IWorkflowCreationManager
    {
        #region Abstract Methods
        /// <summary>
        /// Called after the built-in verification passes; returning false stops creation, and
        /// CreateWorkflow then rolls back.
        /// </summary>
        protected abstract Boolean OnVerification();
        /// <summary>
        /// Called once the per-run script database is open and the step parameters hold names and
        /// paths, but before the data sources are filled from the input table.
        /// </summary>
        protected abstract Boolean OnSetWorkflowParameters();
        /// <summary>
        /// Receives the pre-workflow jobs read from the original script template; called only when
        /// that list is non-empty, and before the analysis folders are created.
        /// </summary>
        protected abstract Boolean OnRunPreWorkflowJobs(List<JobItem> preWorkflowJobs);
        /// <summary>
        /// Last step; its result becomes the result of CreateWorkflow, and false triggers the
        /// rollback in the finally block.
        /// </summary>
        protected abstract Boolean OnPostCreateWorkflow();
        #endregion Abstract Methods

        #region fields

        private readonly ILogger _logger;
        /// <summary>
        /// History database access; it is pointed at the configured workflow database only right
        /// before a record is inserted or removed.
        /// </summary>
        private readonly IWorkflowHistoryDataAccess _wfHistoryDB;
        /// <summary>
        /// Per-run data supplied by the caller; its WorkflowScript is overwritten with the copied
        /// script path, and its names and id are filled in during creation.
        /// </summary>
        private IAnalysisWorkflowData _wfData = null;
        private IWorkflowInputParameters _wfInputParams;
        /// <summary>
        /// Collects every derived path, parameter and data source for the run and is passed to the
        /// job file creators.
        /// </summary>
        private readonly IWorkflowStepParameters _wfStepParams = new WFStepParams();
        /// <summary>
        /// Opened on the per-run copy of the script; stays null until CreateWorkflowScriptDBFile
        /// runs.
        /// </summary>
        private DBWorkflowDataAccess _wfScriptDB;
        /// <summary>
        /// Set only after the history insert succeeds, so a rollback removes a history record only
        /// when one was written.
        /// </summary>
        private Boolean _wfInsertedToDB = false;
        private String _errorMessage = null;
        /// <summary>
        /// Passed by ref to the verifier, which can add warnings even when verification passes.
        /// </summary>
        private List<String> _warningMessage = new List<String>(0);

        #endregion fields

        #region constructor

        /// <summary>
        /// Resolves the text logger and the history access from the container. A logger failure is
        /// rethrown with the log-file message, while a history resolution failure propagates
        /// unchanged.
        /// </summary>
        public WorkflowCreationManager()
        {
            try
            {
                _logger = DIContainer.Resolve<ILogger>(IxmelorResource.TextLoggerKey);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(Resources.LogFileErr, ex.Message));
            }

            _wfHistoryDB = DIContainer.Resolve<IWorkflowHistoryDataAccess>(IxmelorResource.WFHistoryKey);
        }

        #endregion constructor

        #region properties

        protected ILogger Logger
        {
            get { return _logger; }
        }

        protected IWorkflowStepParameters WFStepParams
        {
            get { return _wfStepParams; }
        }

        protected IWorkflowInputParameters WFInputParams
        {
            get { return _wfInputParams; }
        }

        protected DBWorkflowDataAccess WFScritDB
        {
            get { return _wfScriptDB; }
        }

        /// <summary>
        /// Message for the last failure; set by most failing steps and, through an out parameter,
        /// by the verifier.
        /// </summary>
        public String ErrMsg
        {
            get { return _errorMessage; }
            protected set { _errorMessage = value; }
        }

        public List<string> WarningMsg
        {
            get { return _warningMessage; }
            protected set { _warningMessage = value; }
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// Runs the creation steps in order and stops at the first one that returns false. Early
        /// returns still pass through the finally block, which rolls back whenever no success was
        /// recorded. An exception instead sets a generic message and rolls back in the catch, and
        /// exceptionHandled keeps the finally block from rolling back a second time.
        /// </summary>
        public bool CreateWorkflow(IWorkflowInputParameters inputParams, IAnalysisWorkflowData workflowData)
        {
            bool wfSuccessfullyCreated = false;
            bool exceptionHandled = false;
            _wfData = workflowData;
            _wfInputParams = inputParams;

            try
            {
                WorkflowVerification verifier = new WorkflowVerification();

                // The QC history folder is read from the user settings database and checked by the
                // verifier together with the name, suffix, table and array type.
                string workFlowQCHistPath = UtilitiesHelper.GetAnalysisSettingByKey(inputParams.AWUserSettingDB,
                                                                                    IxmelorResource.ConfigQCHistoryPathKey);
                if (!verifier.VerifyWorkflow(_wfInputParams.WorkflowName, _wfInputParams.Suffix, workFlowQCHistPath, _wfInputParams.Table,
                                             _wfInputParams.ArrayType, out _errorMessage, ref _warningMessage))
                {
                    return false;
                }

                if (!OnVerification())
                {
                    return false;
                }

                // Sets the short and display names and all step paths; it must precede the script
                // copy, which writes to the path derived here.
                if (!InitializeWorkflowCreation())
                {
                    return false;
                }

                // Copies the template script to the per-run path and opens it; the subclass hook
                // and the data-source steps below rely on that open database.
                if (!CreateWorkflowScriptDBFile())
                {
                    return false;
                }

                if (!OnSetWorkflowParameters())
                {
                    return false;
                }

                // Input and output data sources are put into the step parameters before any job
                // file is written, so they are present in the object passed to each job creator.
                if (!SetInputDataSource())
                {
                    return false;
                }

                if (!SetOutputDataSource())
                {
                    return false;
                }

                // A separate accessor on the original template script, not on the per-run copy,
                // supplies the pre-workflow job list.
                DBWorkflowDataAccess workFlowScriptDB = new DBWorkflowDataAccess();
                if (!InitWorkflowScriptAccess(workFlowScriptDB, WFInputParams.WorkflowScript))
                {
                    return false;
                }

                List<JobItem> WFPreJobItems;
                // If reading the pre-workflow jobs returns false or finds none, the hook is
                // skipped and creation continues.
                if (workFlowScriptDB.GetPreWorkflowJobItems(out WFPreJobItems) && WFPreJobItems.Count > 0)
                {
                    if (!OnRunPreWorkflowJobs(WFPreJobItems))
                    {
                        return false;
                    }
                }

                // Folders are created only after the pre-workflow jobs; a later failure removes
                // them through the rollback.
                if (!CreateAnalysisFolders())
                {
                    return false;
                }

                if (!BuildWorkflow())
                {
                    return false;
                }

                // The data file list is stored in the per-run script after the jobs and the run
                // instance exist there.
                if (!InsertDataSources())
                {
                    return false;
                }

                // The history insert comes last before the hook, so no history record exists for a
                // run that failed at an earlier step.
                if (!InsertWorkflowInWorkflowDB())
                {
                    return false;
                }

                wfSuccessfullyCreated = OnPostCreateWorkflow();
            }
            catch (Exception e)
            {
                ErrMsg = "A problem was detected with initializing this analysis.  Please call Zensaro Suppport for assistance.";
                exceptionHandled = true;

                String logMsgStep = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, e.Message,
                                                  e.Source, e.StackTrace);
                Logger.Write(logMsgStep, Category.ERROR, Severity.Warning);
                RollbackWorkflow();
            }
            finally
            {
                if (!wfSuccessfullyCreated && !exceptionHandled)
                {
                    // Steps, including subclass hooks, may report through the step parameters'
                    // ErrorMsg; it is copied to ErrMsg and logged only when ErrMsg is still empty.
                    if (string.IsNullOrEmpty(ErrMsg) && !string.IsNullOrEmpty(_wfStepParams.ErrorMsg))
                    {
                        this.ErrMsg = _wfStepParams.ErrorMsg;
                        String logMsgStep = String.Format(IxmelorResource.LogFormat2, MethodInfo.GetCurrentMethod().Name,
                                     ErrMsg);
                        Logger.Write(logMsgStep, Category.ERROR, Severity.Warning);
                    }

                    RollbackWorkflow();
                }
            }

            return wfSuccessfullyCreated;
        }

        /// <summary>
        /// Stores the input table's data files in the per-run script database; on failure the
        /// message is built from two resources and logged.
        /// </summary>
        bool InsertDataSources()
        {
            if (!_wfScriptDB.SetDataFiles(_wfInputParams.Table))
            {
                ErrMsg = Resources.StoreDataFilesError + Resources.ContactAffy;
                Logger.Write(ErrMsg, Category.ERROR, Severity.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Public entry for a caller-initiated rollback; it logs the request and runs the same
        /// cleanup as a failed creation, using the state left by the last CreateWorkflow call.
        /// </summary>
        public void UserRollbackWorkflow()
        {
            Logger.Write("User Rolled back the workflow", Category.ERROR, Severity.Warning);
            RollbackWorkflow();
        }

        /// <summary>
        /// Opens the given script on a fresh accessor and returns the AllowProgressbar flag of the
        /// first workflow constant; it returns false when the script cannot be opened or has no
        /// constants.
        /// </summary>
        public bool GetAllowProgressbar(string workflowScript)
        {
            DBWorkflowDataAccess workFlowScriptDB = new DBWorkflowDataAccess();
            if (!InitWorkflowScriptAccess(workFlowScriptDB, workflowScript))
            {
                return false;
            }

            List<WorkflowConstant> constants = new List<WorkflowConstant>();
            workFlowScriptDB.GetWorkflowConstants(ref constants);
            WorkflowConstant workFlowConstant = constants.FirstOrDefault();
            return workFlowConstant != null && workFlowConstant.AllowProgressbar;
        }

        #endregion public methods

        #region protected methods

        /// <summary>
        /// Removes any existing log-file entry from the analysis parameters and returns a log path
        /// beside the run script. For example, script C:\logs\Run1.wfs with suffix _b gives
        /// C:\logs\Run1_b.apt.log, so the run script path must already be set.
        /// </summary>
        protected string FormatATPLogFileName(string suffix)
        {
            if (_wfStepParams.AptAnalysisParams.ContainsKey("log-file"))
            {
                _wfStepParams.AptAnalysisParams.Remove("log-file");
            }

            return Path.Combine(Path.GetDirectoryName(_wfData.WorkflowScript),
                                Path.GetFileNameWithoutExtension(_wfData.WorkflowScript) + suffix + ".apt.log");
        }

        #endregion

        #region private methods
        /// <summary>
        /// Creates the workflow instance with the built job list in the per-run script, then adds
        /// the run instance; a false result or an exception yields false with a
        /// configuration-problem message.
        /// </summary>
        Boolean SetWorkflowInScriptFile(String workflowShortName, String programName, String appId,
                                          List<JobItem> jobItems)
        {
            try
            {
                if (!_wfScriptDB.CreateWorkflowInstance(workflowShortName, programName, appId, jobItems))
                {
                    ErrMsg = String.Format(Resources.WorkflowConfigurationProblem,
                                           Resources.WorkflowNotCreated);
                    String logMsg = String.Format(IxmelorResource.LogFormat2, MethodInfo.GetCurrentMethod().Name,
                                                  ErrMsg);
                    Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                    return false;
                }
                
                return SetWorkflowRunInstance();
            }
            catch (Exception e)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, e.Message,
                                              e.Source, e.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = String.Format(Resources.WorkflowConfigurationProblem, Resources.WorkflowNotCreated);
                return false;
            }
        }

        /// <summary>
        /// Gives the run a fresh GUID, stored on the workflow data and written together with the
        /// short name to the script database; it fails when no workflow data was supplied.
        /// </summary>
        Boolean SetWorkflowRunInstance()
        {
            try
            {
                if (_wfData != null)
                {
                    _wfData.WorkflowId = Guid.NewGuid().ToString();
                    _wfScriptDB.CreateWorkflow(_wfData.WorkflowId, _wfData.WorkflowShortName);
                    return true;
                }

                ErrMsg = Resources.WorkflowDataError;
                Logger.Write(ErrMsg, Category.ERROR, Severity.Warning);
                return false;
            }
            catch (Exception e)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, e.Message,
                                              e.Source, e.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                _wfData.WorkflowId = string.Empty;
                ErrMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the job list from the per-run script and hands it to BuildJobs; an exception from
        /// either, including an unknown job type, becomes false with a not-created message.
        /// </summary>
        Boolean BuildWorkflowJobs(IWorkflowStepParameters wfParams, String paramPath, String exeParamPath,
                                  out List<JobItem> jobItems)
        {
            jobItems = null;
            try
            {
                _wfScriptDB.GetJobItemsForWorkflow(out jobItems);
                return BuildJobs(wfParams, paramPath, exeParamPath, jobItems);
            }
            catch (Exception ex)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name,
                                              ex.Message, ex.Source, ex.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = String.Format(Resources.WorkflowNotCreated, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Works like BuildWorkflowJobs but reads from the given accessor, and it returns a null
        /// list when an exception occurs.
        /// </summary>
        Boolean BuildPreWorkflowJobs(IWorkflowStepParameters wfParams, String paramPath, String exeParamPath,
                                         DBWorkflowDataAccess db,
                                         out List<JobItem> jobItems)
        {
            try
            {
                db.GetJobItemsForWorkflow(out jobItems);
                return BuildJobs(wfParams, paramPath, exeParamPath, jobItems);
            }
            catch (Exception ex)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name,
                                              ex.Message, ex.Source, ex.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = String.Format(Resources.WorkflowNotCreated, ex.Message);
                jobItems = null;
                return false;
            }
        }

        /// <summary>
        /// Turns the job list into parameter files in two passes. The first pass only assigns each
        /// job's parameter file path into wfParams.WorkflowParams, keyed by job name, so every
        /// job's path is already in wfParams when any step file is written. The second pass
        /// resolves executable and config paths, writes each step file and points JobParams at the
        /// written file. The first job whose file cannot be written ends the method with false.
        /// </summary>
        Boolean BuildJobs(IWorkflowStepParameters wfParams, String paramPath, String aptParamPath,
                          List<JobItem> jobItems)
        {
            String templateName = String.Empty;
            Boolean nestedParamsSupported = false;

            // No template means nestedParamsSupported stays false, and every job then uses the
            // creator overload that takes no template.
            if (!GetStepTemplateFileName(ref templateName, ref nestedParamsSupported))
            {
                jobItems = null;
                return false;
            }

            // Build the job file names here and then attempt to add them
            foreach (JobItem jobItem in jobItems)
            {
                string paramFile;
                // APT-type jobs get a file named after the run script: for example, script
                // Run1_x.wfs and job norm give aptParamPath\Run1_x.norm followed by the step
                // parameter extension.
                if (jobItem.JobType.Equals(IxmelorResource.APT2JobType) ||
                                  jobItem.JobType.Equals(IxmelorResource.APTJobType))
                {
                    paramFile = Path.Combine(aptParamPath,
                                               Path.GetFileNameWithoutExtension(_wfStepParams.WorkflowScriptName) +
                                               "." +
                                               jobItem.JobName + IxmelorResource.WFStepParamsExt);
                    // APT2 jobs record their config file in the metadata, once per job
                    if (jobItem.JobType.Equals(IxmelorResource.APT2JobType))
                    {
                        // The key is config-file- plus the job name, so APT2 jobs with different
                        // names each keep their own entry; the value is JobParams as it stands
                        // before the library path is prefixed in the second pass.
                        _wfStepParams.MetaData.Add("config-file-" + jobItem.JobName, jobItem.JobParams);
                    }
                }
                else if (jobItem.JobType == IxmelorResource.CreateAPTInputFileJobType)
                {
                    paramFile = Path.Combine(aptParamPath,
                                               Path.GetFileNameWithoutExtension(_wfStepParams.WorkflowScriptName) +
                                               "." +
                                               jobItem.JobName + IxmelorResource.WFStepParamsExt);
                }
                else if (jobItem.JobType == IxmelorResource.CreateCelPairSelectionFileJobType)
                {
                    // This job's file goes to the output folder as the short name followed by
                    // .SampleSelection.txt, not into a parameter folder.
                    paramFile = Path.Combine(wfParams.OutputFolder,
                                              string.Format("{0}.{1}.txt",wfParams.WorkflowShortName, "SampleSelection"));
                }
                else
                {
                    // Other jobs are named by job name alone inside paramPath, which BuildWorkflow
                    // passes as the workflow folder.
                    paramFile = Path.Combine(paramPath, jobItem.JobName + IxmelorResource.WFStepParamsExt);
                }

                wfParams.WorkflowParams.Add(jobItem.JobName, paramFile);
            }

            // Creators for nested-parameter jobs are cached per job type, so the template
            // parameters for each type are loaded only once.
            Dictionary<string, IWFStepParamFileCreator> jobCreatorHT = new Dictionary<string, IWFStepParamFileCreator>();
            string paramFileLocation = string.Empty;
            string executableDirectory = string.Empty;
            foreach (JobItem jobItem in jobItems)
            {
                if (!String.IsNullOrEmpty(jobItem.ExecutableName))
                {
                    // Executables are resolved against the application's base directory
                    if (String.IsNullOrEmpty(executableDirectory))
                    {
                        // The base directory is looked up once and reused for later jobs in the
                        // loop.
                        executableDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
                    }
                    jobItem.ExecutableName = Path.Combine(executableDirectory, jobItem.ExecutableName);
                }

                if (!String.IsNullOrEmpty(jobItem.JobParams))
                {
                    /* Prefix the library path only if there is no path */
                    if (Path.GetDirectoryName(jobItem.JobParams) == String.Empty)
                    {
                        jobItem.JobParams = Path.Combine(_wfInputParams.LibraryPath, jobItem.JobParams);
                    }

                    // A plain APT job's config file goes into the analysis parameters under the
                    // single key config-file.
                    if (jobItem.JobType == IxmelorResource.APTJobType)
                    {
                        _wfStepParams.AptAnalysisParams.Add("config-file", jobItem.JobParams);
                    }
                }

                // Reads the path assigned in the first pass; the lookup depends on that pass
                // having registered every job name.
                paramFileLocation = wfParams.WorkflowParams[jobItem.JobName];

                // With a template, non-APT job types use one cached creator per type, loaded from
                // the template. APT jobs, and all jobs when there is no template, get a fresh
                // creator each time and no template.
                if (nestedParamsSupported && !APTJob(jobItem.JobType) &&
                    !jobCreatorHT.ContainsKey(jobItem.JobType))
                {
                    jobCreatorHT.Add(jobItem.JobType, GetJobCreatorEngine(jobItem.JobType));
                    jobCreatorHT[jobItem.JobType].LoadParameters(templateName);
                }

                bool wfStepFileCreated = false;
                if (nestedParamsSupported &&
                    !APTJob(jobItem.JobType))
                {
                    wfStepFileCreated =
                        jobCreatorHT[jobItem.JobType].CreateWFStepFile(jobItem, wfParams,
                                                                       templateName,
                                                                       paramFileLocation);
                }
                else
                {
                    wfStepFileCreated = GetJobCreatorEngine(jobItem.JobType)
                        .CreateWFStepFile(jobItem, wfParams, paramFileLocation);
                }

                if (wfStepFileCreated)
                {
                    // From here on, JobParams holds the written parameter file instead of the
                    // config file, and the updated job items are what SetWorkflowInScriptFile
                    // later passes on.
                    jobItem.JobParams = paramFileLocation;

                    // The deletion job's file path is kept in the workflow data and saved with the
                    // history record.
                    if (jobItem.IsDeleteWorkflowJob)
                    {
                        _wfData.DeleteWorkflowParamFile = jobItem.JobParams;
                    }
                }
                else
                {
                    // The message names the failed job, and the creator's own ErrorMsg from
                    // wfParams is appended after a line break.
                    ErrMsg = String.Format(Resources.WFStepError, jobItem.JobName);
                    Logger.Write(ErrMsg + wfParams.ErrorMsg, Category.ERROR, Severity.Info);
                    ErrMsg = ErrMsg + "\n\r" + wfParams.ErrorMsg;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only for the two APT job types.
        /// </summary>
        Boolean APTJob(string jobType)
        {
            if (jobType != IxmelorResource.APT2JobType && jobType != IxmelorResource.APTJobType)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up the step template file name in the script. An empty name is not an error and
        /// turns nested parameters off; a non-empty name is resolved against the library path and
        /// must exist.
        /// </summary>
        Boolean GetStepTemplateFileName(ref string templateName, ref bool nestedParamsSupported)
        {
            _wfScriptDB.GetSupportFileName(ref templateName, "workflowstep_template_file");

            if (String.IsNullOrEmpty(templateName))
            {
                nestedParamsSupported = false;
                return true;
            }

            nestedParamsSupported = true;

            templateName = Path.Combine(WFInputParams.LibraryPath, templateName);

            if (!File.Exists(templateName))
            {
                ErrMsg = string.Format(Resources.WorkflowNotCreated + "The required file {0} could not be found",
                                       templateName);

                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, ErrMsg,
                                              string.Empty, string.Empty);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Job types serve as container keys; an unresolved type is logged and rethrown as a
        /// bad-job-type exception, which the callers' catch blocks turn into false.
        /// </summary>
        IWFStepParamFileCreator GetJobCreatorEngine(String jobType)
        {
            try
            {
                return DIContainer.Resolve<IWFStepParamFileCreator>(jobType);
            }
            catch (Exception ex)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name,
                                              ex.Message, ex.Source, ex.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                throw new Exception(String.Format(Resources.BadJobType, jobType));
            }
        }

        /// <summary>
        /// The history database path comes from the configuration database named in the input.
        /// </summary>
        String GetAnalysisWorkflowDBPath(IWorkflowInputParameters inputParams)
        {
            return UtilitiesHelper.GetConfigWorkflowDBPath(inputParams.AWConfigDB);
        }

        /// <summary>
        /// Creates the per-run accessor if needed and opens it on the copied script. When the input
        /// names an analysis, that analysis is made active, and failing to set it fails creation.
        /// </summary>
        Boolean InitWorkflowScriptDBAccess()
        {
            if (_wfScriptDB == null)
            {
                _wfScriptDB = new DBWorkflowDataAccess();
            }

            if (!InitWorkflowScriptAccess(_wfScriptDB, _wfData.WorkflowScript))
            {
                return false;
            }

            //set Analysis PGF Used
            if (_wfInputParams.ParamValues!=null && _wfInputParams.ParamValues.ContainsKey("analysis"))
            {
                if (! _wfScriptDB.SetActiveAnalysis(_wfInputParams.ParamValues["analysis"]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Opens an accessor on dbName unless it is already initialized, so repeated calls do no
        /// further work. The error message is set only when initialization throws, because a normal
        /// run returns before reaching it.
        /// </summary>
        Boolean InitWorkflowScriptAccess(DBWorkflowDataAccess dataAccess, string dbName)
        {
            try
            {
                if (dataAccess.Initialized)
                    return true;

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(DBWorkflowResource.DBNVColumnName, dbName);
                dataAccess.Initialize(nvc);
                return true;
            }
            catch (Exception ex)
            {
                string logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, ex.Message,
                                              ex.Source, ex.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
            }

            ErrMsg = Resources.WorkflowInitScriptError;
            return false;
        }

        /// <summary>
        /// Points the history database at the configured path, then writes the run's name, submit
        /// date, paths and names; the flag set afterwards is what lets a rollback remove the
        /// record.
        /// </summary>
        Boolean InsertWorkflowInWorkflowDB()
        {
            try
            {
                if (InitAnalysisWorkflowDB())
                {
                    _wfHistoryDB.InsertWorkflow(new WorkflowItem()
                                                {
                                                    WorkflowName = _wfInputParams.WorkflowName,
                                                    SubmitDate = _wfInputParams.SubmitDate,
                                                    WorkflowPath = _wfData.WorkflowScript,
                                                    WorkflowShortName = _wfData.WorkflowShortName,
                                                    WorkflowDisplayName = _wfData.WorkflowDisplayName,
                                                    DeleteWorkflowParamFile = _wfData.DeleteWorkflowParamFile
                                                });
                    _wfInsertedToDB = true;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, e.Message,
                                              e.Source, e.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Removes the history record by submit date. Exceptions are only logged and put into
        /// ErrMsg, so the rollback carries on to the file cleanup.
        /// </summary>
        void DeleteAnalysisWorkFlowRecord()
        {
            try
            {
                if (InitAnalysisWorkflowDB(_wfInputParams, _wfHistoryDB))
                {
                    _wfHistoryDB.RemoveWorkflow(_wfInputParams.SubmitDate);
                }
            }
            catch (Exception ex)
            {
                string logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, ex.Message,
                                              ex.Source, ex.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = ex.Message;
            }
        }

        /// <summary>
        /// The short name is the workflow name directly followed by the submit time in the resource
        /// timestamp format, and it is shared with the step parameters. The display name puts a
        /// space and a month/day/year, 24-hour time after the workflow name.
        /// </summary>
        void FormatWorkflowNames(string workflowName, DateTime submitDate)
        {
            _wfData.WorkflowShortName = string.Format("{0}{1}", workflowName,
                                                      submitDate.ToString(IxmelorResource.TimestampFormat));
            _wfStepParams.WorkflowShortName = _wfData.WorkflowShortName;

            _wfData.WorkflowDisplayName = string.Format("{0} {1}", workflowName,
                                                        submitDate.ToString("MM/dd/yyyy HH:mm:ss"));
        }

        /// <summary>
        /// Builds path\shortname, then WFDot, then the script file name, and drops the template id
        /// from the end when the script name ends with it.
        /// </summary>
        String GetWFFullPath(string path, string wfShortName, string wfScriptName)
        {
            string wfFilePath = Path.Combine(path, wfShortName + IxmelorResource.WFDot + Path.GetFileName(wfScriptName));

            if (wfScriptName.EndsWith(Resources.WorkflowScriptTemplateId))
            {
                wfFilePath = wfFilePath.Substring(0, wfFilePath.Length - Resources.WorkflowScriptTemplateId.Length);
            }

            return wfFilePath;
        }

        /// <summary>
        /// History record removal is skipped unless the insert succeeded.
        /// </summary>
        void RollbackWorkflow()
        {
            if (_wfInsertedToDB)
            {
                DeleteAnalysisWorkFlowRecord();
            }
            //attempt to remove the lock file before deleting the run/temp folders.
            DeleteWFLockFiles();
            DeleteWorkflowFilesAndFolders();

        }

        /// <summary>
        /// Deletes the parameter file, the copied script and the run and temp folders; the error
        /// results are not checked, so each of the four deletions is attempted in turn.
        /// </summary>
        void DeleteWorkflowFilesAndFolders()
        {
            String error = string.Empty;
            JobOrderFileHandler handler = new JobOrderFileHandler();
            handler.DeleteFile(_wfStepParams.APTParamFile, ref error);
            handler.DeleteFile(_wfData.WorkflowScript, ref error);
            handler.DeleteFolder(_wfStepParams.WorkflowFolder, ref error);
            handler.DeleteFolder(_wfStepParams.TempFolder, ref error);
        }

        /// <summary>
        /// Rebuilds the lock data-source keys the way SetInputDataSource created them: lock name
        /// plus extension for each input column that requires a lock. It deletes every file listed
        /// under a key that is present and skips keys missing because creation stopped early; a
        /// failed delete is logged and the loop continues.
        /// </summary>
        void DeleteWFLockFiles()
        {
            JobOrderFileHandler handler = new JobOrderFileHandler();
            String error = string.Empty;
            List<String> wfLockKeys = new List<String>();
            foreach (InputColumn c in _wfInputParams.Table.Columns.Where(c => c.ColumnType == ColumnType.Input && c.RequireLock))
            {
                foreach (String extension in c.Extensions)
                {
                    wfLockKeys.Add(c.LockDataSourceName + extension);
                }
            }
            foreach (string wfLockKey in wfLockKeys)
            {
                if (_wfStepParams.DataSource.ContainsKey(wfLockKey))
                {
                    foreach (string fileName in _wfStepParams.DataSource[wfLockKey])
                    {
                        /* These lock files are only an indication that
                         * an analysis has been submitted for this CEL file, and that it is 
                         * not to be viewed by other analysis instances with the same UserCode.
                         * They are kept in each CEL file's directory. */

                        if (!handler.DeleteFile(fileName, ref error))
                        {
                            Logger.Write(error, Category.WARN, Severity.High);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Names must be set first, because the parameter step builds folder and script paths from
        /// the short name.
        /// </summary>
        Boolean InitializeWorkflowCreation()
        {
            // Format the shortname and display name
            FormatWorkflowNames(_wfInputParams.WorkflowName, _wfInputParams.SubmitDate);
            return SetWorkflowParameters();
        }

        /// <summary>
        /// Creates the run and temp folders set in GetParamsFromStore; any exception becomes false
        /// with a folder-creation message.
        /// </summary>
        Boolean CreateAnalysisFolders()
        {
            try
            {
                // Create the analysis workflow directory
                CreateFolder(_wfStepParams.WorkflowFolder);
                // Create the analysis temp directory
                CreateFolder(_wfStepParams.TempFolder);
                return true;
            }
            catch (Exception err)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, err.Message,
                                              err.Source, err.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = String.Format(Resources.WorkflowNotCreated, Resources.FolderCreationFailed);
                return false;
            }
        }

        /// <summary>
        /// Replaces any earlier file at the per-run script path with a fresh copy of the template,
        /// grants the user access and then opens it. Exceptions from the delete or copy are not
        /// caught here and reach the catch in CreateWorkflow.
        /// </summary>
        Boolean CreateWorkflowScriptDBFile()
        {
            if (File.Exists(_wfData.WorkflowScript))
            {
                File.Delete(_wfData.WorkflowScript);
            }
            File.Copy(_wfInputParams.WorkflowScript, _wfData.WorkflowScript);

            //Set the user Write-Access to the copied file.
            UtilitiesHelper.AddUserFileReadWriteAccess(_wfData.WorkflowScript);
            return InitWorkflowScriptDBAccess();
        }

        /// <summary>
        /// Access is granted even when the folder already existed.
        /// </summary>
        void CreateFolder(string folderName)
        {
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            //Set the user Write-Access to the created folder.
            UtilitiesHelper.AddUserDirectoryReadWriteAccess(folderName);
        }

        /// <summary>
        /// Reads product, version, company and intended-use values from the configuration database.
        /// It also derives the QC history file, library path, temp and workflow folders and log
        /// path. The temp and workflow folders end in the short name, so the names must already be
        /// formatted, and BuildWorkflow later reads program-name back from the metadata.
        /// </summary>
        Boolean GetParamsFromStore(string configurationDatabase, string awUsersettingdb)
        {
            try
            {
                // retrieve configurations, copy to workflow folder
                IConfigurationAccess config = ConfigurationAccess.GetConfigurationInstance(configurationDatabase,
                                                                                               false);
                // Product information for job order header
                _wfStepParams.MetaData.Add("program-name", config.GetValue(IxmelorResource.ConfigProductNameKey));
                _wfStepParams.MetaData.Add("program-version", config.GetValue(IxmelorResource.ConfigProductVersionKey));
                _wfStepParams.AptAnalysisParams.Add("program-company", config.GetValue(IxmelorResource.ConfigProgramCompanyKey));
                // Zensaro intended use classification for regulatory compliance
                _wfStepParams.MetaData.Add("zensaro-intended-use-classification",
                                             config.GetValue(IxmelorResource.ConfigIntendedUseKey));
                string workflowqchistory = UtilitiesHelper.GetAnalysisSettingByKey(awUsersettingdb,
                                                                                   IxmelorResource.
                                                                                       ConfigQCHistoryPathKey);
                _wfStepParams.WorkflowParams.Add("centralqchistoryFile",
                                                 Path.Combine(workflowqchistory,
                                                              _wfInputParams.ArrayType +
                                                              IxmelorResource.WFDot +
                                                              Resources.QCHistoryFileNamePart));

                _wfStepParams.LibraryPath = UtilitiesHelper.GetAnalysisSettingByKey(awUsersettingdb,
                                                                                    IxmelorResource.
                                                                                        WorkFlowLibraryFilePath);
                _wfStepParams.TempFolder = Path.Combine(UtilitiesHelper.GetConfigTempPath(config),
                                                          _wfData.WorkflowShortName);
                _wfStepParams.WorkflowFolder = Path.Combine(UtilitiesHelper.GetgLocalWorkFolder(config),
                                                              _wfData.WorkflowShortName);
                _wfStepParams.LogPath = UtilitiesHelper.GetConfigLogPath(config);
                return true;
            }
            catch (Exception ex)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, ex.Message,
                                              ex.Source, ex.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = String.Format(IxmelorResource.ConfigurationDBError, configurationDatabase);
                return false;
            }
        }

        /// <summary>
        /// Fills the step parameters from configuration and input, then places the per-run script
        /// path under the log folder and rejects it if it is too long. That path must be known
        /// before CreateWorkflowScriptDBFile copies the template to it.
        /// </summary>
        Boolean SetWorkflowParameters()
        {
            try
            {
                if (!GetParamsFromStore(_wfInputParams.SystemConfigDB,
                                        _wfInputParams.AWUserSettingDB))
                {
                    return false;
                }

                _wfData.WorkflowScript = GetWFFullPath(_wfStepParams.LogPath,
                                                       _wfData.WorkflowShortName, Path.GetFileName(_wfInputParams.WorkflowScript));

                /* Mitigate error in downstream executable when File path exceeds MAX_PATH limit */
                if (!UtilitiesHelper.FileLengthOk(_wfData.WorkflowScript))
                {
                    _wfStepParams.ErrorMsg = Resources.WorkflowNameTooLong;
                    ErrMsg = _wfStepParams.ErrorMsg;
                    return false;
                }
                
                _wfStepParams.WorkflowScriptName = Path.GetFileName(_wfData.WorkflowScript);
                // The log path swaps the script's extension for .apt.log; for example, Run1.wfs
                // gives Run1.apt.log in the same folder.
                _wfStepParams.AptAnalysisParams.Add("log-file",
                                                    _wfData.WorkflowScript.Replace(Path.GetExtension(_wfData.WorkflowScript),
                                                                                   ".apt.log"));
                _wfStepParams.OutputFolder = _wfInputParams.OutputFolder;
                _wfStepParams.ArrayType.Add(_wfInputParams.ArrayType);
                _wfStepParams.AptAnalysisParams.Add("annotation-file", _wfInputParams.AnnotationFile);
                _wfStepParams.WorkflowParams.Add("annotationFile", _wfInputParams.AnnotationFile);
                _wfStepParams.AptAnalysisParams.Add("temp-dir", _wfStepParams.TempFolder);
                _wfStepParams.AptAnalysisParams.Add("out-dir", _wfStepParams.WorkflowFolder);
                _wfStepParams.CreateAPTOutputFolder = false;
                _wfStepParams.CreateAPTTempFolderFromOutput = false;

                _wfStepParams.WorkflowParams.Add(Resources.WorkflowDisplayName, _wfData.WorkflowDisplayName);
                _wfStepParams.WorkflowParams.Add("outputFolder", _wfStepParams.OutputFolder);
                _wfStepParams.WorkflowParams.Add("configDatabase",
                                                 UtilitiesHelper.GetConfigWorkflowDBPath(_wfInputParams.AWConfigDB));

                return true;
            }
            catch (Exception ex)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, ex.Message,
                                              ex.Source, ex.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = Resources.ConfigSysError;
                return false;
            }
        }

        /// <summary>
        /// Opens the history database at the path taken from the configuration database; a failure
        /// is logged and sets an initialization message.
        /// </summary>
        Boolean InitAnalysisWorkflowDB()
        {
            try
            {
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(DBWorkflowResource.DBNVColumnName, GetAnalysisWorkflowDBPath(_wfInputParams));
                _wfHistoryDB.Initialize(nvc);
                return true;
            }
            catch (Exception ex)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, ex.Message,
                                              ex.Source, ex.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = Resources.InitAnalysisWorkflowDBErr;
                return false;
            }
        }

        /// <summary>
        /// Parameter files for ordinary jobs go into the workflow folder and APT ones into the log
        /// folder. The jobs are then written to the script with the program name read from
        /// configuration.
        /// </summary>
        Boolean BuildWorkflow()
        {
            List<JobItem> jobItems;

            if (!BuildWorkflowJobs(_wfStepParams, _wfStepParams.WorkflowFolder, _wfStepParams.LogPath,
                                             out jobItems))
            {
                return false;
            }

            return (SetWorkflowInScriptFile(_wfData.WorkflowShortName, _wfStepParams.MetaData["program-name"],
                                              _wfInputParams.ApplicationId, jobItems));
        }

        /// <summary>
        /// Same as the parameterless overload but with an explicit input and history accessor; used
        /// when deleting the record.
        /// </summary>
        Boolean InitAnalysisWorkflowDB(IWorkflowInputParameters inputParams,IWorkflowHistoryDataAccess wfHistoryDataAccess)
        {
            try
            {
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(DBWorkflowResource.DBNVColumnName, GetAnalysisWorkflowDBPath(inputParams));
                wfHistoryDataAccess.Initialize(nvc);
                return true;
            }
            catch (Exception ex)
            {
                String logMsg = String.Format(IxmelorResource.LogFormat, MethodInfo.GetCurrentMethod().Name, ex.Message,
                                              ex.Source, ex.StackTrace);
                Logger.Write(logMsg, Category.ERROR, Severity.Warning);
                ErrMsg = Resources.InitAnalysisWorkflowDBErr;
                return false;
            }
        }

        /// <summary>
        /// For each input column and extension, adds a list of row values with the extension
        /// appended, keyed by column name plus extension. It can also add lists of local copies in
        /// the workflow folder and of lock file names. Null cells become empty strings, so every
        /// list keeps one entry per row in row order, and a final list keyed by the bare column
        /// name holds the raw values.
        /// </summary>
        Boolean SetInputDataSource()
        {
            foreach (InputColumn column in _wfInputParams.Table.Columns.Where(c => c.ColumnType == ColumnType.Input))
            {
                foreach (var extension in column.Extensions)
                {
                    List<String> input = new List<String>(_wfInputParams.Table.Rows.Length);
                    foreach (var inputItem in _wfInputParams.Table.Rows)
                    {
                        var fileName = inputItem[column];
                        input.Add(fileName == null ? string.Empty : fileName + extension);
                    }

                    _wfStepParams.DataSource.Add(column.ColumnName + extension, input);


                    if (column.CopyToLocal)
                    {
                        List<string> localFiles = new List<string>(_wfInputParams.Table.Rows.Length);
                        foreach (var inputItem in _wfInputParams.Table.Rows)
                        {
                            var fileName = inputItem[column];
                            // Local copies keep only the file name; for example, D:\data\s1 with
                            // extension .CEL becomes s1.CEL inside the workflow folder.
                            localFiles.Add(fileName == null ? string.Empty : Path.Combine(_wfStepParams.WorkflowFolder, Path.GetFileName(fileName) + extension));
                        }
                        List<int> longIndices = new List<int>();
                        int longestLength = 0;
                        // Only the local paths are length-checked here, and the paths that are too
                        // long are listed by file name in the message.
                        if (!UtilitiesHelper.FileLengthOk(localFiles, ref longIndices, ref longestLength))
                        {
                            _wfStepParams.ErrorMsg = FormatSourceLengthMessage(GetListFromIndices(localFiles, longIndices), longestLength);
                            ErrMsg = _wfStepParams.ErrorMsg;
                            return false;
                        }
                        _wfStepParams.DataSource.Add(column.LocalDataSourceName + extension, localFiles);
                    }

                    if (column.RequireLock)
                    {
                        // The lock suffix ends with the short name, so each run's lock file names
                        // differ.
                        string resultsExt = "." + Resources.FileLockExtension + "_" + _wfData.WorkflowShortName;
                        var lockFileNames = new List<string>();
                        foreach (var inputItem in _wfInputParams.Table.Rows)
                        {
                            var fileName = inputItem[column];
                            lockFileNames.Add(fileName == null ? string.Empty : Path.Combine(Path.GetDirectoryName(fileName), fileName+resultsExt));
                        }
                        _wfStepParams.DataSource.Add(column.LockDataSourceName + extension, lockFileNames);
                    }
                }

                _wfStepParams.DataSource.Add(column.ColumnName,
                                             _wfInputParams.Table.Rows.Select(f => f[column] == null ? string.Empty : f[column]).ToList());
            }

            return true;
        }

        /// <summary>
        /// Each output column gets a list of raw row values keyed by column name, then work and
        /// output paths for each extension. Columns tied to an analysis other than
        /// ParamValues["analysis"] are skipped; when no analysis is given, only columns without an
        /// analysis are kept.
        /// </summary>
        Boolean SetOutputDataSource()
        {
            string analysis = string.Empty; 
            if ( (_wfInputParams.ParamValues != null && _wfInputParams.ParamValues.ContainsKey("analysis")))
            {
                analysis = _wfInputParams.ParamValues["analysis"];
            }

            foreach (InputColumn column in _wfInputParams.Table.Columns.Where(c => c.ColumnType == ColumnType.Output))
            {
                //skip columns marked for a different analysis.. most workflows only have one analysis
                if (!string.IsNullOrEmpty(column.Analysis) && column.Analysis != analysis)
                {
                    continue;
                }
                // The raw values are captured before AddDataSourceColumnsForOutputFiles rewrites
                // the table cells to output-folder paths.
                _wfStepParams.DataSource.Add(column.ColumnName, _wfInputParams.Table.Rows.Select(f => f[column] == null ? string.Empty : f[column]).ToList());

                // A leading empty extension means the column is handled once with no extension,
                // and any further extensions are ignored.
                if (column.Extensions[0] == string.Empty)
                {
                    if (!AddDataSourceColumnsForOutputFiles(column, string.Empty))
                    {
                        return false;
                    }
                    continue;
                }
                foreach (var extension in column.Extensions)
                {
                    if (!AddDataSourceColumnsForOutputFiles(column, extension))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// For each row, builds the work path in the workflow folder and the final path in the
        /// output folder from the cell's file name plus extension, and rewrites the cell to the
        /// output-folder path without the extension. Work paths are stored as a data source only
        /// for a non-empty extension. Both lists are length-checked, and the two checks share the
        /// index and longest-length results.
        /// </summary>
        private bool AddDataSourceColumnsForOutputFiles(InputColumn column, string extension)
        {
            List<string> workFiles = new List<string>(_wfInputParams.Table.Rows.Length);
            List<string> outputFiles = new List<string>(_wfInputParams.Table.Rows.Length);
            foreach (var inputItem in _wfInputParams.Table.Rows)
            {
                String fileName = Path.GetFileName(inputItem[column]);
                string outputFile = Path.GetFileName(inputItem[column]) + extension;
                string outputPath = Path.Combine(_wfStepParams.OutputFolder, outputFile);
                
                workFiles.Add(Path.Combine(_wfStepParams.WorkflowFolder, outputFile));
                outputFiles.Add(outputPath);

                inputItem[column] = Path.Combine(_wfStepParams.OutputFolder, fileName);
            }
            if (!string.IsNullOrEmpty(extension))
            {
                _wfStepParams.DataSource.Add(column.ColumnName + extension, workFiles);
            }
            List<int> longIndices = new List<int>();
            int longestLength = 0;
            if ((!UtilitiesHelper.FileLengthOk(workFiles, ref longIndices, ref longestLength) || !UtilitiesHelper.FileLengthOk(outputFiles, ref longIndices, ref longestLength)))
            {
                _wfStepParams.ErrorMsg = FormatDestinationLengthMessage(workFiles, longestLength, _wfInputParams.Suffix);
                ErrMsg = _wfStepParams.ErrorMsg;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks items by index in the given order; for example, indices 2 and 0 of a, b, c give c,
        /// a.
        /// </summary>
        private static List<T> GetListFromIndices<T>(List<T> list, List<int> indices)
        {
            List<T> returnList = new List<T>(indices.Count);
            foreach (var i in indices)
            {
                returnList.Add(list[i]);
            }
            return returnList;
        }

        /// <summary>
        /// Builds the message for source paths that are too long, with an allowance of the current
        /// time's length in the timestamp format plus 2. If the longest path minus that allowance
        /// is below the maximum length, a hint about the workflow name comes before the array file
        /// hint. For example, a 14-character timestamp gives 16, and a 270-character path against a
        /// limit of 260 leaves 254, which is under the limit.
        /// </summary>
        private string FormatSourceLengthMessage(List<string> longFileNames, int longestLength)
        {
            StringBuilder p = new StringBuilder();
            p.AppendLine(Resources.FileNameTooLong);
            int timeStampLength = System.DateTime.Now.ToString(IxmelorResource.TimestampFormat).Length + 2;
            if (longestLength - timeStampLength < Convert.ToInt32(IxmelorResource.MaxFileLength))
            {
                p.AppendLine(String.Format(Resources.CanShortenName, Resources.WorkflowName));
                p.AppendLine(String.Format(Resources.ShortenARRCEL, "also"));
            }
            else
            {
                p.AppendLine(String.Format(Resources.ShortenARRCEL, string.Empty));
            }
            p.AppendLine();
            foreach (var fileName in longFileNames)
            {
                p.AppendLine(Path.GetFileName(fileName));
            }
            return p.ToString();
        }

        /// <summary>
        /// Builds the message for output paths that are too long; the parts to shorten start with
        /// the workflow name, and the suffix is named only when one was given.
        /// </summary>
        private string FormatDestinationLengthMessage(List<string> longFileNames, int longestLength, string suffix)
        {
            StringBuilder p = new StringBuilder();
            p.AppendLine(Resources.FileNameTooLong);
            string why = Resources.WorkflowName;
            if (!String.IsNullOrEmpty(suffix))
            {
                why += ", " + Resources.OutputResultsPath + " " + Resources.Suffix;
            }
            else
            {
                why += "and " + Resources.OutputResultsPath;

            }
            p.AppendLine(String.Format(Resources.CanShortenName, why));
            p.AppendLine(String.Format(Resources.ShortenARRCEL, "also"));
            p.AppendLine();
            foreach (var fileName in longFileNames)
            {
                p.AppendLine(Path.GetFileName(fileName));
            }
            return p.ToString();
        }

        /// <summary>
        /// Reads the template name without resolving it against the library path or checking that
        /// the file exists, unlike GetStepTemplateFileName.
        /// </summary>
        String GetWorkflowStepTemplateFileName()
        {
            string stepFileTemplateName = string.Empty;
            _wfScriptDB.GetSupportFileName(ref stepFileTemplateName, "workflowstep_template_file");
            return stepFileTemplateName;
        }

        #endregion private methods
    }
}
