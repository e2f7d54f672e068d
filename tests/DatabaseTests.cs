/*
 * Checks the Database queue methods against the integration tables. Rows are seeded with
 * AddArticle and AddDocument from QueueTest, whose second argument is the attempt counter and
 * whose extra arguments are line article codes, or with raw SQL through Execute. The tests cover
 * which entries each selection returns, the 50-entry cap, column mapping with NULL defaults,
 * counter increments, removal into the log table, and the recipient and warehouse lookups.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using zenbeno.Components;

namespace zenbeno.Tests
{
    public class DatabaseTests : QueueTest
    {
        private static int[] Ids(DataTable table)
        {
            // Keeps row order, so the assertions below also check the order in which a selection
            // returns its ids.
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["intId"])).ToArray();
        }

        [Fact]
        public void NeverTriedEntriesAreAutomaticFailedOnesManualNullCountersNeither()
        {
            // Counters 0, 2 and null: only 0 is automatic, only a value above 0 is manual, and
            // null falls in neither selection.
            int newArticle = AddArticle("A-NEW", 0), failedArticle = AddArticle("A-FAILED", 2);
            AddArticle("A-NULL", null);
            int newDocument = AddDocument("OF-NEW", 0), failedDocument = AddDocument("OF-FAILED", 1, "A1", "A2");
            AddDocument("OF-NULL", null);

            Assert.Equal(new[] { newArticle }, Database.GetArticlesToIntegrate().Select(a => a.Id));
            Assert.Equal(new[] { failedArticle }, Ids(Database.GetArticlesToManualIntegrate()));
            Assert.Equal(new[] { newDocument }, Database.GetDocumentsToIntegrate().Select(d => d.Id));
            Assert.Equal(new[] { failedDocument }, Ids(Database.GetDocumentsToManualIntegrate()));
            // The failed document's lines come back in insertion order, compared by their article
            // code column.
            Assert.Equal(new[] { "A1", "A2" }, Database.GetDocumentsLinesToManualIntegrate(failedDocument).Rows.Cast<DataRow>().Select(r => r["strCodArtigo"]));
        }

        [Fact]
        public void ASelectionHoldsAtMostFiftyEntries()
        {
            // 51 entries are one over the cap. Articles get counter 0 to test the automatic cap
            // and documents get 1 to test the manual cap.
            for (int i = 0; i < 51; i++)
            {
                AddArticle("A" + i, 0);
                AddDocument("OF" + i, 1);
            }

            Assert.Equal(50, Database.GetArticlesToIntegrate().Count);
            Assert.Equal(50, Database.GetDocumentsToManualIntegrate().Rows.Count);
        }

        [Fact]
        public void AnEntryReadByIdHasEveryColumnAndNullColumnsGiveDefaults()
        {
            // Fills every column by position, with @p0 as the discount and @p1 as the modification
            // date; the trailing SELECT returns the id through Execute.
            int id = Convert.ToInt32(Execute("INSERT INTO Erp_Integracao_Artigos VALUES (7, 'A7', 'Bolt', 'BLT', 'M', 'F1', '560', 'UN', 'CX', 'PL', "
                + "'KG', 'LT', '23', @p0, 'P1', 1, 1, 0, 1, 0, 1, 'note', @p1, 1.5, 2.5, 3.5, 4.5, 5.5, 6.5, 1); SELECT 7", 12.5, new DateTime(2026, 3, 4, 5, 6, 7)));
            Article article = Database.GetIndividualArticleToManualIntegrate(id);
            // The columns are compared as one array so a mismatch shows its position. The discount
            // comes back as float and the prices as double.
            Assert.Equal(new object[] { 7, "A7", "Bolt", "BLT", "M", "F1", "560", "UN", "CX", "PL", "KG", "LT", "23", 12.5f, "P1", true, true, false, true, false, true, "note", new DateTime(2026, 3, 4, 5, 6, 7), 1.5, 2.5, 3.5, 4.5, 5.5, 6.5 },
                new object[] { article.Id, article.ArticleCode, article.ArticleName, article.Abreviation, article.ArticleType, article.Family, article.BarCode, article.UnityGlobal,
                    article.UnityBuy, article.UnitySale, article.UnityIn, article.UnityOut, article.Taxes, article.Discount, article.Provider, article.Deleted, article.MovStock,
                    article.GenerateSerialNumbers, article.GenerateLots, article.Retention, article.Devolution, article.Observations, article.ModificationDate,
                    article.PVP1, article.PVP2, article.PVP3, article.PVP4, article.PVP5, article.PVP6 });

            // AddArticle with a null code leaves the other columns NULL, and GetValue turns each
            // NULL into default(T): null, 0f, false and DateTime.MinValue.
            Article empty = Database.GetIndividualArticleToManualIntegrate(AddArticle(null, 1));
            Assert.Null(empty.ArticleCode);
            Assert.Equal(0f, empty.Discount);
            Assert.False(empty.MovStock);
            Assert.Equal(DateTime.MinValue, empty.ModificationDate);
            Article built = new Article(7, "A7", null, null, null, null, null, null, null, 0, 23, 12.5, null, false, false, false, false, false, false, null, DateTime.MinValue, DateTime.MinValue, null, null, null, 0, 0, 0, 0, 0, 0);
            // The constructor stores the numeric tax 23 as the string "23" and the double discount
            // 12.5 as a float.
            Assert.Equal(new object[] { "23", 12.5f }, new object[] { built.Taxes, built.Discount });

            int documentId = AddDocument("OF-7", 1, "A7");
            Execute("UPDATE Erp_Integracao_Cab SET strCliente = 'C1', strArtigo = 'A7', fltQuantidade = 4, strObservacoes = 'urgent' WHERE intId = @p0", documentId);
            // No WHERE clause is needed because the document inserted above has the only line in
            // the table.
            Execute("UPDATE Erp_Integracao_Lin SET strArmazem = 'W1', strArmazemDestino = 'W2', strLote = 'L1', fltPrecoUnitario = 9.5, strUnidade = 'UN', fltDesconto = 5, strDocExterno = 'EXT'");
            Document.DocumentHeader document = Database.GetIndividualDocumentToManualIntegrate(documentId);
            // The type, series and both dates are the values AddDocument inserts; only the columns
            // updated above are set here.
            Assert.Equal(new object[] { documentId, "GT", "2026", new DateTime(2026, 12, 1), new DateTime(2026, 12, 1), "C1", "A7", 4.0, "OF-7", "urgent" },
                new object[] { document.Id, document.TypeDoc, document.Serie, document.Date, document.DueDate, document.Entity, document.Article, document.Quantity, document.DocCybeZo, document.Observations });
            Document.DocumentLine line = Database.GetLinesToIntegrate(documentId).Single();
            // The quantity 2.0 is the value AddDocument gives each line.
            Assert.Equal(new object[] { "A7", 2.0, "W1", "W2", "L1", 9.5, "UN", 5.0, "EXT" },
                new object[] { line.Article, line.Quantity, line.Warehouse, line.WarehouseTarget, line.Lot, line.Price, line.Unity, line.Discount, line.DocExterno });
        }

        [Fact]
        public void AFailedAttemptCountsEvenFromANullCounter()
        {
            int article = AddArticle("A1", null), document = AddDocument("OF-1", 1);

            Database.IncrementAttemptsArticles(article);
            Database.IncrementAttemptsDocuments(document);

            // A NULL counter becomes 1, so the increment counts NULL as 0 and the entry then joins
            // the manual selection.
            Assert.Equal(1, Execute("SELECT intTentativas FROM Erp_Integracao_Artigos WHERE intId = @p0", article));
            // A counter of 1 becomes 2.
            Assert.Equal(2, Execute("SELECT intTentativas FROM Erp_Integracao_Cab WHERE intId = @p0", document));
        }

        [Fact]
        public void ARemovedEntryLeavesTheQueueForTheLogWithItsFlagAndNumber()
        {
            int article = AddArticle("A1", 1), document = AddDocument("OF-1", 0, "A1", "A2");

            Database.RemoveQueueArticles(article, true);
            Database.RemoveQueueDocuments(document, "GT 2026/7");

            // Removal deletes the header together with its lines, so all three queue tables end up
            // empty.
            Assert.Equal(0, Execute("SELECT (SELECT COUNT(*) FROM Erp_Integracao_Artigos) + (SELECT COUNT(*) FROM Erp_Integracao_Cab) + (SELECT COUNT(*) FROM Erp_Integracao_Lin)"));
            Assert.Equal(true, Execute("SELECT bitDescartado FROM Erp_Integracao_Log WHERE strTipo = 'Artigo' AND intIdOrigem = @p0", article));
            // A document removed without the discard flag is logged with bitDescartado 0 and its
            // ERP number.
            Assert.Equal("GT 2026/7", Execute("SELECT strNumDocERP FROM Erp_Integracao_Log WHERE strTipo = 'Documento' AND intIdOrigem = @p0 AND bitDescartado = 0", document));
        }

        [Fact]
        public void RecipientsAndWarehousesComeFromTheirTables()
        {
            // With no matching row the result is an empty string, not null, which Failed turns
            // into no recipients.
            Assert.Equal("", Database.PesquisaEmailEnvio());
            Execute("INSERT INTO Tbl_Emails VALUES ('OutraAcao', 'other@localhost'), ('ErroIntegracaoDriver', 'ops@localhost; qa@localhost')");
            Execute("INSERT INTO ERP_Artigos VALUES ('A1', 'W1')");

            // Only the 'ErroIntegracaoDriver' row is read, and its text comes back unsplit and
            // untrimmed; Failed does the splitting.
            Assert.Equal("ops@localhost; qa@localhost", Database.PesquisaEmailEnvio());
            Assert.Equal("W1", new Database().GetArmazemERP("A1"));
            // An unknown article gives an empty warehouse, not null.
            Assert.Equal("", new Database().GetArmazemERP("UNKNOWN"));
        }
    }
}
