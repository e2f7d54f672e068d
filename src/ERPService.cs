/*
 * Integrates queued articles and documents into the ERP engine and shows the ones that failed for
 * manual handling. When the window is shown, and then on each timer tick, one automatic pass runs
 * over the entries never tried, and afterwards the manual grids are reloaded. Each entry is copied
 * into the engine's types and saved. On success it leaves the queue; on failure its attempt
 * counter goes up, which moves it from the automatic selection to the manual one, and the error is
 * logged and mailed. The manual buttons take the grid row's "intId" and call the same integration
 * methods, then reload the grids. Database reads and mail go through Run, so their failures are
 * logged and do not escape event handlers.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using System.Windows.Forms;
using Erp;
using zenbeno.Common;
using zenbeno.Components;

namespace zenbeno
{
    /// <summary>
    /// Main window. Integrates the queues into the ERP when shown and on each timer tick, and
    /// lets the user integrate again or discard the entries that failed.
    /// </summary>
    public partial class ERPService : Form
    {
        /// <summary>
        /// Keeps the ERP's engine out of the window's own fields: Mono loads the type of each field
        /// when Main is compiled, before Program hooks AssemblyResolve to find the ERP's assemblies.
        /// </summary>
        private static class ErpSession
        {
            /// <summary>
            /// A single engine instance serves every integration, automatic or manual, for the life
            /// of the process.
            /// </summary>
            internal static readonly ErpEngine Engine = new ErpEngine();
        }

        public ERPService()
        {
            // The designer code hooks Shown and the timer to the handlers below but never starts
            // the timer, so nothing runs until the window is shown.
            InitializeComponent();
        }

        private void ERPService_Shown(object sender, EventArgs e)
        {
            // Runs the first pass at once instead of waiting the timer's 60-second interval;
            // timer_Tick starts the timer when the pass ends.
            timer_Tick(sender, e);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The cycle runs on the UI thread with the timer stopped, so cycles never overlap.
            timer.Stop();
            // The pass runs before the grids are reloaded, so entries that failed in this pass
            // already appear in the manual grids.
            RunCycle();
            RefreshManualGrids();
            // Restarting only here makes the next interval count from the end of the pass, not
            // from its start.
            timer.Start();
        }

        /// <summary>
        /// One automatic run over the entries never tried before.
        /// </summary>
        internal void RunCycle()
        {
            // The whole pass sits in one Run, so an error reading a queue ends the rest of the
            // pass but is only logged. Errors on a single entry are caught inside IntegrateArticle
            // or IntegrateDocument, so one bad entry does not stop the loop.
            Run("Automatic integration", () =>
            {
                // These selections return only entries whose counter is 0, at most 50 at a time,
                // as DatabaseTests shows; entries that failed earlier wait for the buttons.
                foreach (Article article in Database.GetArticlesToIntegrate())
                    IntegrateArticle(article);

                foreach (Document.DocumentHeader document in Database.GetDocumentsToIntegrate())
                {
                    // The lines are loaded for each header before integration because
                    // IntegrateDocument reads document.lines, and the engine rejects a document
                    // without lines.
                    document.lines = Database.GetLinesToIntegrate(document.Id);
                    IntegrateDocument(document);
                }
            });
        }

        private void IntegrateArticle(Article article)
        {
            // Label used in the log and in the mail subject. Article 5 with code "A1" gives
            // "article 5 (A1)", and a null code gives "article 5 ()".
            string entry = "article " + article.Id + " (" + article.ArticleCode + ")";
            try
            {
                // The six prices go in as an array in PVP1 to PVP6 order. The engine throws for a
                // code that is empty or only whitespace, and that exception lands in the catch
                // below.
                ErpSession.Engine.SaveArticle(new ErpArticle
                {
                    Code = article.ArticleCode,
                    Name = article.ArticleName,
                    BarCode = article.BarCode,
                    Unit = article.UnityGlobal,
                    PurchaseUnit = article.UnityBuy,
                    SaleUnit = article.UnitySale,
                    InUnit = article.UnityIn,
                    OutUnit = article.UnityOut,
                    Vat = article.Taxes,
                    Discount = article.Discount,
                    Supplier = article.Provider,
                    Cancelled = article.Deleted,
                    MovesStock = article.MovStock,
                    SerialNumbers = article.GenerateSerialNumbers,
                    Lots = article.GenerateLots,
                    Withholding = article.Retention,
                    Returns = article.Devolution,
                    Observations = article.Observations,
                    Modified = article.ModificationDate,
                    Abbreviation = article.Abreviation,
                    Family = article.Family,
                    Type = article.ArticleType,
                    Prices = new[] { article.PVP1, article.PVP2, article.PVP3, article.PVP4, article.PVP5, article.PVP6 }
                });
                // This runs only after SaveArticle returns; an exception from the save or from
                // this removal goes to the same catch.
                Database.RemoveQueueArticles(article.Id);
                Logger.WriteEntry("Integrated " + entry + ".");
            }
            catch (Exception ex)
            {
                // The increment is passed as a delegate so that Failed can run it inside its own
                // Run, after the error has been logged.
                Failed(entry, ex, () => Database.IncrementAttemptsArticles(article.Id));
            }
        }

        private void IntegrateDocument(Document.DocumentHeader document)
        {
            string entry = "document " + document.Id + " (" + document.DocCybeZo + ")";
            try
            {
                ErpDocument erpDocument = new ErpDocument
                {
                    TypeDoc = document.TypeDoc,
                    Serie = document.Serie,
                    Date = document.Date,
                    DueDate = document.DueDate,
                    Entity = document.Entity,
                    Article = document.Article,
                    Quantity = document.Quantity,
                    ExternalDocument = document.DocCybeZo,
                    Observations = document.Observations
                };
                foreach (Document.DocumentLine line in document.lines)
                {
                    // A line with no warehouse takes the article's warehouse from ERP_Artigos. An
                    // unknown article gives an empty string, which is then sent to the engine. The
                    // value is also written back onto the line object.
                    if (string.IsNullOrEmpty(line.Warehouse))
                        line.Warehouse = new Database().GetArmazemERP(line.Article);
                    erpDocument.Lines.Add(new ErpDocumentLine
                    {
                        Article = line.Article,
                        Warehouse = line.Warehouse,
                        TargetWarehouse = line.WarehouseTarget,
                        Quantity = line.Quantity,
                        Lot = line.Lot,
                        Price = line.Price,
                        Unit = line.Unity,
                        Discount = line.Discount,
                        ExternalDocument = line.DocExterno
                    });
                }
                // The engine numbers documents per type and series, so the first "GT" document of
                // series "2026" comes back as "GT 2026/1". The number is passed to the removal so
                // the log table records which ERP document the entry became.
                string number = ErpSession.Engine.SaveDocument(erpDocument);
                Database.RemoveQueueDocuments(document.Id, number);
                Logger.WriteEntry("Integrated " + entry + " as " + number + ".");
            }
            catch (Exception ex)
            {
                Failed(entry, ex, () => Database.IncrementAttemptsDocuments(document.Id));
            }
        }

        /// <summary>
        /// A failed entry waits for manual integration; the error is logged and e-mailed.
        /// </summary>
        private void Failed(string entry, Exception ex, Func<bool> incrementAttempts)
        {
            // Only ex.Message goes into the log and the mail, not the stack trace or inner
            // exceptions.
            string message = "Integration of " + entry + " failed: " + ex.Message;
            // The error is logged before the increment and the mail, so it is recorded even if
            // both of those fail.
            Logger.WriteEntry(message, EventLogEntryType.Error);
            Run("Handling the failed " + entry, () =>
            {
                // The counter goes up before any mail is sent, so an SMTP failure still takes the
                // entry out of the automatic selection.
                incrementAttempts();

                // The recipient setting may use ';' or ',' as separators. "ops@localhost;
                // qa@localhost" gives two trimmed addresses; an empty setting gives none, and then
                // no mail is sent.
                string[] recipients = Database.PesquisaEmailEnvio()
                    .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(r => r.Trim()).Where(r => r.Length > 0).ToArray();
                if (recipients.Length == 0)
                    return;

                using (MailMessage mail = new MailMessage())
                using (SmtpClient smtp = new SmtpClient())
                {
                    // MailMessage.To.Add accepts one comma-separated string. SmtpClient is created
                    // without a host, so its server comes from the application's mail
                    // configuration.
                    mail.To.Add(string.Join(",", recipients));
                    mail.Subject = "Integration error: " + entry;
                    mail.Body = message;
                    smtp.Send(mail);
                }
            });
        }

        /// <summary>
        /// Runs an action, logging instead of throwing when it fails.
        /// </summary>
        private static void Run(string what, Action action)
        {
            try
            {
                // Any exception is logged under the given label and not rethrown, so the caller
                // carries on after a failed action.
                action();
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(what + " failed: " + ex.Message, EventLogEntryType.Error);
            }
        }

        internal void RefreshManualGrids()
        {
            Run("Reading the manual integration queues", () =>
            {
                // Each grid is bound to the DataTable the query returns; a failure leaves the
                // previous binding in place.
                dgvArticles.DataSource = Database.GetArticlesToManualIntegrate();
                dgvDocuments.DataSource = Database.GetDocumentsToManualIntegrate();
            });
            // Called directly so the line grid is reloaded for whichever document row is current
            // after the rebind. It runs outside the Run above because the handler has its own.
            dgvDocuments_SelectionChanged(this, EventArgs.Empty);
        }

        private void dgvDocuments_SelectionChanged(object sender, EventArgs e)
        {
            // The id is read before the lambda. With no current row the line grid is cleared
            // instead of queried.
            int? id = SelectedId(dgvDocuments);
            Run("Reading the document lines", () =>
                dgvLines.DataSource = id == null ? null : Database.GetDocumentsLinesToManualIntegrate(id.Value));
        }

        private static int? SelectedId(DataGridView grid)
        {
            // Requires an "intId" column in the bound table; the manual-queue tables provide it.
            return grid.CurrentRow == null ? (int?)null : Convert.ToInt32(grid.CurrentRow.Cells["intId"].Value);
        }

        /// <summary>
        /// Runs a manual action on the entry selected in the grid, then refreshes the grids.
        /// </summary>
        private void OnSelected(DataGridView grid, string what, Action<int> action)
        {
            int? id = SelectedId(grid);
            if (id == null)
                Logger.WriteEntry("No " + what + " selected: nothing to do.", EventLogEntryType.Warning);
            else
                Run(what + " " + id, () => action(id.Value));
            // The refresh runs whether the action ran, was skipped or failed, so the grids always
            // show the queue as it is now.
            RefreshManualGrids();
        }

        internal void btnIntegrateArticle_Click(object sender, EventArgs e)
        {
            // The full article is read again by id and goes through the automatic path, so a
            // second failure raises the counter again and sends another mail.
            OnSelected(dgvArticles, "article", id => IntegrateArticle(Database.GetIndividualArticleToManualIntegrate(id)));
        }

        internal void btnDiscardArticle_Click(object sender, EventArgs e)
        {
            OnSelected(dgvArticles, "article", id =>
            {
                // The true flag marks the entry as discarded in Erp_Integracao_Log when it leaves
                // the queue, as DatabaseTests checks.
                Database.RemoveQueueArticles(id, true);
                Logger.WriteEntry("Discarded article " + id + ".", EventLogEntryType.Warning);
            });
        }

        internal void btnIntegrateDocument_Click(object sender, EventArgs e)
        {
            OnSelected(dgvDocuments, "document", id =>
            {
                Document.DocumentHeader document = Database.GetIndividualDocumentToManualIntegrate(id);
                // Lines are loaded the same way as in RunCycle, since the manual header query does
                // not fill them.
                document.lines = Database.GetLinesToIntegrate(id);
                IntegrateDocument(document);
            });
        }

        internal void btnDiscardDocument_Click(object sender, EventArgs e)
        {
            OnSelected(dgvDocuments, "document", id =>
            {
                // A discarded document has no ERP number, so an empty one is recorded with the
                // discard flag.
                Database.RemoveQueueDocuments(id, string.Empty, true);
                Logger.WriteEntry("Discarded document " + id + ".", EventLogEntryType.Warning);
            });
        }
    }
}
