/*
 * Validates the settings of a workflow submission before it runs: the workflow name, an optional
 * suffix, a QC history folder and a table of sample files. VerifyWorkflow runs these checks in
 * that order and stops at the first one that fails, returning its text through errorMessage.
 * Problems that do not block the run are appended to the caller's warning list instead. The table
 * check walks every row and required column, collects each kind of problem separately, then builds
 * one combined error message, so the user sees all table problems at once. CEL files are opened so
 * their array type and file identifier can be read from the Calvin data headers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zensaro.Data.Calvin;
using IxmelorUtils;
using Utilities;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Holds no fields: all state lives in locals and every helper is static, so one instance can
    /// verify any number of submissions.
    /// </summary>
    public class WorkflowVerification
    {
        /// <summary>
        /// Returns true only when every check passes, and warnings never make it return false.
        /// warningMessages must be a non-null list because the QC path and table checks add entries
        /// to it.
        /// </summary>
        public bool VerifyWorkflow(string workflowName, string suffix, string qcHistoryPath, InputTable table, string currentArrayType, out string errorMessage, ref List<string> warningMessages)
        {
            errorMessage = null;
            if (!VerifyText("workflow name", workflowName, out errorMessage))
                return false;
            // A null or blank suffix is allowed and skipped, so only a suffix that was actually
            // given must pass the text check.
            if (!string.IsNullOrEmpty(suffix))
            {
                if (!VerifyText("suffix", suffix, out errorMessage))
                    return false;
            }
            if (!VerifyQcHistoryPath(qcHistoryPath, out errorMessage, ref warningMessages))
                return false;
            if (!VerifyInputTable(table, currentArrayType, out errorMessage, ref warningMessages))
                return false;
            return true;
        }
        /// <summary>
        /// An empty path is the only failure here. A folder that does not exist, or that cannot be
        /// given user read/write access, adds a warning and still returns true.
        /// </summary>
        static bool VerifyQcHistoryPath(string qcHistoryPath, out string errorMessage, ref List<string> warningMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(qcHistoryPath))
            {
                errorMessage = IxmelorResource.QChistoryEmpty;
                return false;
            }
            if (!Directory.Exists(qcHistoryPath))
                warningMessage.Add(string.Format(IxmelorResource.QChistoryNotAccess, qcHistoryPath));
            else
            {
                // Reached only for an existing folder; a false result from the helper is reported
                // as a lack of write rights.
                if (!UtilitiesHelper.AddUserDirectoryReadWriteOnlyAccess(qcHistoryPath))
                    warningMessage.Add(string.Format(IxmelorResource.QChistoryNoWriteRights, qcHistoryPath));
            }

            errorMessage = null;
            return true;
        }

        static bool VerifyInputTable(InputTable table, string currentArrayType, out string errorMessage, ref List<string> warningMessage)
        {
            // An empty table fails at once, before any of the problem collections are built.
            if (!table.Rows.Any())
            {
                errorMessage = "Please select sample files for the analysis before pressing the submit button.";
                return false;
            }

            // Maps a lower-cased file name plus extension to the display names of the columns that
            // used it. It spans all rows, so a repeat in another row counts as well as a repeat in
            // another column.
            var duplicateFiles = new Dictionary<string, List<string>>();
            // Holds only the keys of duplicateFiles that were seen a second time; only these keys
            // are reported.
            var duplicateFilesFound = new HashSet<string>();
            var guidDictionary = new Dictionary<string, string>(); //contains dictionary of GUID/filename
            // A set, so a blank column is listed once even when many rows leave it empty.
            var requiredFilesNotSelected = new HashSet<string>();
            var pathNotAllowedFiles = string.Empty;
            var illegalCharsNotAllowedFiles = string.Empty;
            var requiredFilesDoNotExist = string.Empty;
            var differentArrayFiles = string.Empty;
            var duplicateGuidFiles = string.Empty;
            var missingOptionalFiles = string.Empty;
            string arrayType;
            string arrayId;

            foreach (InputRow row in table.Rows)
            {
                foreach (InputColumn column in table.Columns)
                {
                    //just check the required
                    if (column.IsOptional)
                        continue;

                    var value = row[column];
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        if (!requiredFilesNotSelected.Contains(column.DisplayName))
                            requiredFilesNotSelected.Add(column.DisplayName);
                        continue;
                    }

                    // A value with bad characters is recorded, and the path, existence and
                    // duplicate checks are skipped for this cell.
                    if (!CharsAreValid(column, value, column.PathOption))
                    {
                            illegalCharsNotAllowedFiles += column.DisplayName + ": " + value + "\n";
                            continue;
                    }

                    switch (column.PathOption)
                    {
                        // A FileName column must hold a bare name, so any directory separator puts
                        // the value into the path error.
                        case PathOption.FileName:
                            //check if the string includes path
                            if (value.Contains(Path.DirectorySeparatorChar) || value.Contains(Path.AltDirectorySeparatorChar))
                                    pathNotAllowedFiles += value;
                            break;

                        case PathOption.FullPath:
                            // Each of the column's extensions is appended to the value to form a
                            // file name; for example, C:\data\S1 with .CEL gives C:\data\S1.CEL.
                            foreach (var extension in column.Extensions)
                            {
                                var fileNameWithExtension = value + extension;
                                // Only Input columns get the existence and CEL checks, so other
                                // column types pass through unchecked.
                                switch (column.ColumnType)
                                {
                                    case ColumnType.Input:

                                        if (!File.Exists(fileNameWithExtension))
                                        {
                                            if (!column.IsOptional)
                                            {
                                                // A missing file with exactly the extension .ARR is
                                                // not reported. The comparison is case-sensitive, so
                                                // a missing .arr file would be reported.
                                                if (extension != ".ARR")
                                                    requiredFilesDoNotExist += "\n" + fileNameWithExtension;
                                            }
                                            else
                                            {
                                                if (extension != ".ARR")
                                                    missingOptionalFiles += "\n" + fileNameWithExtension;
                                            }
                                            // Moves on to the next extension, so a CEL file that
                                            // does not exist is never opened.
                                            continue;
                                        }

                                        // CEL detection ignores case, so the headers of both .cel
                                        // and .CEL files are read.
                                        if (extension.Equals(".CEL",
                                            StringComparison.OrdinalIgnoreCase))
                                        {
                                            GetArrayTypeAndArrayID(fileNameWithExtension, out arrayType, out arrayId);
                                            // The comparison is ordinal and case-sensitive. A CEL
                                            // file with no array-type parameter gives a null
                                            // arrayType, which never equals currentArrayType, so
                                            // that file is reported as a different array.
                                            if (!currentArrayType.Equals(arrayType))
                                            {
                                                differentArrayFiles = differentArrayFiles + "\n" +
                                                                      fileNameWithExtension;
                                            }

                                            //check the GUID
                                            if (guidDictionary.ContainsKey(arrayId.ToLower()))
                                            {
                                                // Identifiers are matched without regard to case. On
                                                // a repeat, both the first file that claimed the
                                                // identifier and this file are listed, and the
                                                // result is only a warning.
                                                duplicateGuidFiles += string.Format("\n\n{0} GUID:{1}",
                                                    guidDictionary[arrayId.ToLower()], arrayId);
                                                duplicateGuidFiles += string.Format("\n{0} GUID:{1}",
                                                    Path.GetFileName(fileNameWithExtension), arrayId);
                                            }
                                            else
                                            {
                                                // The first file with this identifier; its name is
                                                // stored without its directory for any later
                                                // duplicate report.
                                                guidDictionary.Add(arrayId.ToLower(), Path.GetFileName(fileNameWithExtension));
                                            }
                                        }
                                        break;
                                }
                            }
                            break;
                    }

                    //check the duplicates
                    if (!column.IsOptional)
                    {
                        // Duplicates are judged by file name alone. For example, C:\a\S1 and
                        // D:\b\s1 with extension .CEL both give the key s1.cel, and both columns
                        // are listed under it.
                        var fileName = Path.GetFileName(value);
                        if (!string.IsNullOrWhiteSpace(fileName))
                        {
                            var fileNameLower = fileName.ToLower();
                            foreach (var extension in column.Extensions)
                            {
                                var fileNameWithExtension = fileNameLower + extension;
                                if (duplicateFiles.ContainsKey(fileNameWithExtension))
                                {
                                    // A display name is added once per occurrence, so the same
                                    // column used in two rows appears twice in the list.
                                    duplicateFiles[fileNameWithExtension].Add(column.DisplayName);
                                    duplicateFilesFound.Add(fileNameWithExtension);
                                }
                                else
                                {
                                    duplicateFiles.Add(fileNameWithExtension, new List<string>());
                                    duplicateFiles[fileNameWithExtension].Add(column.DisplayName);
                                }
                            }
                        }
                    }
                }
            }

            // Each kind of problem below adds its own section to the error. Warnings go to the
            // list instead and do not affect the result.
            errorMessage = string.Empty;

            if (requiredFilesNotSelected.Count > 0)
                errorMessage += string.Format(Properties.Resources.MissingSelections + "\n\n{0}\n\n", string.Join("\n", requiredFilesNotSelected));

            if (!string.IsNullOrWhiteSpace(pathNotAllowedFiles))
                errorMessage += string.Format(Properties.Resources.SelectionIncludesPath + " \n\n", pathNotAllowedFiles);

            if (!string.IsNullOrWhiteSpace(illegalCharsNotAllowedFiles))
            {
                // The description of valid characters is appended once, after the full list of
                // offending values.
                var validCharCheck = new IxmelorValidCharCheck();
                errorMessage += Properties.Resources.IllegalCharacters + "\n" + illegalCharsNotAllowedFiles + "\n\n" + validCharCheck.InvalidCharactersMsg;
            }

            if (!string.IsNullOrWhiteSpace(requiredFilesDoNotExist))
                errorMessage += string.Format(Properties.Resources.MissingRequiredFiles, requiredFilesDoNotExist + "\n\n" + Properties.Resources.ContinueWithAnalysis);

            // Missing optional files produce a warning, not an error.
            if (!string.IsNullOrWhiteSpace(missingOptionalFiles))
                warningMessage.Add(string.Format(Properties.Resources.MissingOptionalFiles, (missingOptionalFiles + "\n\n" + Properties.Resources.ContinueWithAnalysis)));

            if (!string.IsNullOrWhiteSpace(differentArrayFiles))
                errorMessage += string.Format(Properties.Resources.DifferentArrayType + "\n", differentArrayFiles);

            // Duplicate identifiers produce a warning, so the analysis can still be submitted.
            if (!string.IsNullOrWhiteSpace(duplicateGuidFiles))
                warningMessage.Add(string.Format(Properties.Resources.DuplicateGuids + "{0}\n\n{1}\n",
                    duplicateGuidFiles, Properties.Resources.ContinueWithAnalysis));

            // Each duplicated name is listed with every column that used it.
            if (duplicateFilesFound.Count > 0)
            {
                errorMessage += Properties.Resources.DuplicateFiles + "\n";
                foreach (var fileName in duplicateFilesFound)
                {
                    errorMessage += "\n" + fileName + " is in the columns: ";
                    errorMessage += string.Join(", ", duplicateFiles[fileName]);
                    errorMessage += "\n";
                }
            }
            // Success means no error text was built; warnings added above do not count.
            return string.IsNullOrWhiteSpace(errorMessage);
        }

        /// <summary>
        /// For FullPath columns only the final name part is checked, so the separators and drive
        /// letter of the path are not treated as invalid. If extracting the name throws, the value
        /// is rejected. The detailed message from VerifyText is discarded, and the caller reports
        /// the raw value instead.
        /// </summary>
        static bool CharsAreValid(InputColumn col, string fileName, PathOption pathOption)
        {
            string errMsg = null;
            if (pathOption == PathOption.FullPath)
            {
                try
                {
                    fileName = Path.GetFileName(fileName);
                }
                catch
                {
                    return false;
                }
            }
            return VerifyText(col.ColumnName, fileName, out errMsg);
        }

        /// <summary>
        /// Serves the workflow name, the suffix and every file name. Returns the first problem
        /// found, checked in this order: a blank value, invalid or wide characters, then an equal
        /// sign.
        /// </summary>
        static bool VerifyText(string parameterName, string parameterValue, out string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(parameterValue))
            {
                errorMessage = string.Format("The {0} is not specified.",
                    parameterName + " \"" + parameterValue + "\" ");
                return false;
            }

            var validCharCheck = new IxmelorValidCharCheck();
            if (!validCharCheck.CheckValidAndWideCharacters(parameterValue))
            {
                errorMessage = string.Format("The {0} contains an invalid character: {1}",
                    parameterName + " \"" + parameterValue + "\" ",
                    validCharCheck.InvalidCharactersMsg);
                return false;
            }

            // The equal-sign rule applies only when the label is exactly "workflow name", which
            // VerifyWorkflow passes. Suffixes and file names may contain '='.
            if (parameterName == "workflow name" && parameterValue.Contains('='))
            {
                errorMessage = String.Format("Workflow names cannot include an equal sign (=). Please change " +
                                             "the workflow name so that it does not include an equal sign and submit "
                                             +
                                             "the analysis again ");
                return false;
            }

            errorMessage = null;
            return true;
        }
        /// <summary>
        /// Opens the file for reading while allowing other readers, and takes the file identifier
        /// from the top data header.
        /// </summary>
        private static void GetArrayTypeAndArrayID(string celFilePath, out string arrayType,
            out string fileID)
        {
            CalvinData calvinData;
            CalvinProcessor.OpenCalvinData(new FileStream(celFilePath, FileMode.Open, FileAccess.Read, FileShare.Read), out calvinData);
            fileID = calvinData.DataHeader.FileIdentifier;
            arrayType = null;

            // Walks from the top header through the first parent of each header, stopping at the
            // first one that carries the array-type parameter. If no header carries it, arrayType
            // stays null.
            for (var headers = calvinData.DataHeader; headers != null; headers = headers.ParentDataHeaders.FirstOrDefault())
            {
                foreach (Parameter parameter in headers.Parameters)
                {
                    if (parameter.Name.Equals("zensaro-array-type", StringComparison.OrdinalIgnoreCase))
                    {
                        arrayType = parameter.ValueString;
                        break;
                    }
                }

                if (arrayType != null)
                    return;
            }
        }

    }
}
