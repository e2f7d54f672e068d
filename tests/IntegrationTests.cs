/*
 * Runs real integration passes of the window against seeded queues. Each test then checks the
 * database, the log grid, and the mail text printed to the file named by the SMTP_OUTPUT
 * environment variable.
 */
using System;
using System.IO;
using Xunit;

namespace zenbeno.Tests
{
    public class IntegrationTests : QueueTest
    {
        private static readonly string smtpOutput = Environment.GetEnvironmentVariable("SMTP_OUTPUT");
        /// <summary>
        /// xUnit builds a new instance for each test, so this length marks where the current test's
        /// mail starts.
        /// </summary>
        private readonly long mailsBefore = new FileInfo(smtpOutput).Length;

        public IntegrationTests()
        {
            // Two comma-separated recipients, so every failure in these tests mails both.
            Execute("INSERT INTO Tbl_Emails VALUES ('ErroIntegracaoDriver', 'ops@localhost, qa@localhost')");
        }

        /// <summary>
        /// What the SMTP stand-in printed since the test began.
        /// </summary>
        private string NewMails()
        {
            // FileShare.ReadWrite lets the file be opened while the mail writer still holds it
            // open for writing.
            using (FileStream stream = new FileStream(smtpOutput, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(mailsBefore, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void ACycleIntegratesGoodArticlesAndLeavesBadOnesForManualIntegration()
        {
            // A null code makes SaveArticle throw, so the entry's label ends in "()".
            int good = AddArticle("A1", 0), bad = AddArticle(null, 0);

            window.RunCycle();

            Assert.Equal(0, Execute("SELECT COUNT(*) FROM Erp_Integracao_Artigos WHERE intId = @p0", good));
            Assert.Equal(1, Execute("SELECT intTentativas FROM Erp_Integracao_Artigos WHERE intId = @p0", bad));
            Assert.Equal(bad, Database.GetArticlesToManualIntegrate().Rows[0]["intId"]);
            Assert.Contains("Integration of article " + bad + " () failed: The article has no code.", (string)window.dgvLog.Rows[0].Cells[2].Value);
            string mails = NewMails();
            Assert.Contains("To: ops@localhost, qa@localhost", mails);
            Assert.Contains("Subject: Integration error: article " + bad + " ()", mails);
        }

        [Fact]
        public void ACycleIntegratesGoodDocumentsWithTheirNumberAndLeavesBadOnesForManualIntegration()
        {
            // The lines have no warehouse, so IntegrateDocument takes W1 from this row.
            Execute("INSERT INTO ERP_Artigos VALUES ('A1', 'W1')");
            // The second line of the bad document has no article, so the engine rejects that whole
            // document.
            int good = AddDocument("OF-GOOD", 0, "A1"), bad = AddDocument("OF-BAD", 0, "A1", null);

            window.RunCycle();

            Assert.Equal(0, Execute("SELECT COUNT(*) FROM Erp_Integracao_Lin WHERE intIdCab = @p0", good));
            // The first "GT" document of series "2026" the engine saves gets number 1.
            Assert.Equal("GT 2026/1", Execute("SELECT strNumDocERP FROM Erp_Integracao_Log WHERE intIdOrigem = @p0", good));
            Assert.Equal(1, Execute("SELECT intTentativas FROM Erp_Integracao_Cab WHERE intId = @p0", bad));
            Assert.Equal(bad, Database.GetDocumentsToManualIntegrate().Rows[0]["intId"]);
            // The second log column holds the entry type, which reads "[ERROR]" for a failure.
            Assert.Equal("[ERROR]", window.dgvLog.Rows[0].Cells[1].Value);
            Assert.Contains("Subject: Integration error: document " + bad + " (OF-BAD)", NewMails());
        }
    }
}
