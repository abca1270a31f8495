/*
 * Tests WorkflowVerification.VerifyWorkflow on tables of CEL files written by Workspace.Cel. A
 * good table passes with no warnings, and each bad submission fails with an error containing the
 * expected text. Duplicate GUIDs and an unreachable QC history folder only add warnings. A CEL
 * file not in the Calvin binary form throws instead of returning false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utilities;
using Xunit;
using Zensaro.WorkflowFramework;
using Zensaro.WorkflowFramework.Properties;

namespace WorkflowFramework.Tests
{
    public class WorkflowVerificationTests
    {
        /// <summary>
        /// Passes null as the second argument and the Workspace array type. warnings starts as a
        /// fresh list handed by ref, so each call sees only its own warnings.
        /// </summary>
        static bool Verify(string name, string qcHistoryPath, InputTable table, out string error, out List<string> warnings)
        {
            warnings = new List<string>();
            return new WorkflowVerification().VerifyWorkflow(name, null, qcHistoryPath, table, Workspace.ArrayType,
                                                             out error, ref warnings);
        }

        [Fact]
        public void AcceptsAGoodTableOfCelFiles()
        {
            using (Workspace ws = new Workspace())
            {
                // one array type stored as UTF-16 text, the other as ASCII
                InputTable table = Workspace.Table(ws.Cel("Sample1", Guid.NewGuid().ToString()),
                                                   ws.Cel("Sample2", Guid.NewGuid().ToString(), mimeType: "text/ascii"));
                string error;
                List<string> warnings;
                // error is the assertion message, so an unexpected failure reports its reason.
                Assert.True(Verify("Run1", ws.QcHistory, table, out error, out warnings), error);
                Assert.Empty(warnings);
            }
        }

        [Fact]
        public void RefusesBadSubmissions()
        {
            using (Workspace ws = new Workspace())
            {
                string a = ws.Cel("Sample1", Guid.NewGuid().ToString());
                string b = ws.Cel("Sample2", Guid.NewGuid().ToString());
                // The same header layout with a different array type in its parent header, so the
                // pair fails the array-type check.
                string otherArray = ws.Cel("Other", Guid.NewGuid().ToString(), "GenomeWideSNP_6");
                // Each case holds a name, a QC history path, a table, and text the error must
                // contain. Every case has exactly one thing wrong.
                var cases = new[]
                {
                    Tuple.Create("", ws.QcHistory, Workspace.Table(a, b), "The workflow name \"\"  is not specified."),
                    Tuple.Create("Run=1", ws.QcHistory, Workspace.Table(a, b), "equal sign (=)"),
                    Tuple.Create("Run*1", ws.QcHistory, Workspace.Table(a, b), "contains an invalid character"),
                    Tuple.Create("Run1", "", Workspace.Table(a, b), IxmelorResource.QChistoryEmpty),
                    Tuple.Create("Run1", ws.QcHistory, Workspace.Table(a, null), Resources.MissingSelections + "\n\nCEL files"),
                    Tuple.Create("Run1", ws.QcHistory, Workspace.Table(a, Path.Combine(ws.Root, "Gone")), Resources.MissingRequiredFiles),
                    Tuple.Create("Run1", ws.QcHistory, Workspace.Table(a, otherArray), Resources.DifferentArrayType),
                    Tuple.Create("Run1", ws.QcHistory, Workspace.Table(a, a), "sample1.CEL is in the columns: CEL files, CEL files")
                };
                foreach (var c in cases)
                {
                    string error;
                    List<string> warnings;
                    Assert.False(Verify(c.Item1, c.Item2, c.Item3, out error, out warnings), c.Item4);
                    // Contains rather than Equal, since the messages carry more text around these
                    // fragments.
                    Assert.Contains(c.Item4, error);
                }
            }
        }

        [Fact]
        public void WarnsOnDuplicateGuidsAndAMissingQcHistoryFolder()
        {
            using (Workspace ws = new Workspace())
            {
                // Both files share one GUID. The warnings come in order: the QC history warning
                // first, then the duplicate list naming the second file.
                string guid = Guid.NewGuid().ToString();
                string missingFolder = Path.Combine(ws.Root, "nowhere");
                string error;
                List<string> warnings;
                Assert.True(Verify("Run1", missingFolder, Workspace.Table(ws.Cel("Sample1", guid), ws.Cel("Sample2", guid)),
                                   out error, out warnings), error);
                Assert.Equal(2, warnings.Count);
                Assert.Equal(string.Format(IxmelorResource.QChistoryNotAccess, missingFolder), warnings[0]);
                Assert.StartsWith(Resources.DuplicateGuids, warnings[1]);
                Assert.Contains("Sample2.CEL GUID:" + guid, warnings[1]);
            }
        }

        [Fact]
        public void ACelFileNotInTheCalvinFormThrows()
        {
            using (Workspace ws = new Workspace())
            {
                string cel = Path.Combine(ws.Root, "Old");
                // A text-form CEL whose first byte is not the Calvin magic byte, so
                // CalvinProcessor throws InvalidDataException and VerifyWorkflow lets it through.
                File.WriteAllText(cel + ".CEL", "[CEL]\nVersion=3\n");
                string error;
                List<string> warnings;
                Assert.Throws<InvalidDataException>(() => Verify("Run1", ws.QcHistory, Workspace.Table(cel), out error, out warnings));
            }
        }
    }
}
