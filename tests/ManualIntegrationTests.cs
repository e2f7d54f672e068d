/*
 * Drives the manual grids as a user would, selecting a row through CurrentCell and calling the
 * button handlers directly. QueueTest empties the queues first, so row 0 is the record just added.
 */
using System;
using Xunit;

namespace zenbeno.Tests
{
    public class ManualIntegrationTests : QueueTest
    {
        [Fact]
        public void AFailedArticleOnceCorrectedIntegratesFromTheManualGrid()
        {
            // A null code cannot integrate, so the cycle leaves the row queued.
            int id = AddArticle(null, 0);
            window.RunCycle();
            Execute("UPDATE Erp_Integracao_Artigos SET strCodArtigo = 'A1' WHERE intId = @p0", id);

            // Reloading picks up the corrected code A1.
            window.RefreshManualGrids();
            window.dgvArticles.CurrentCell = window.dgvArticles.Rows[0].Cells[0];
            window.btnIntegrateArticle_Click(null, EventArgs.Empty);

            Assert.Equal(0, Execute("SELECT COUNT(*) FROM Erp_Integracao_Artigos"));
            Assert.Equal(false, Execute("SELECT bitDescartado FROM Erp_Integracao_Log WHERE intIdOrigem = @p0 AND strReferencia = 'A1'", id));
            Assert.Equal(0, window.dgvArticles.RowCount);
        }

        [Fact]
        public void ADocumentIsDiscardedFromTheManualGridOnlyWhenSelected()
        {
            int id = AddDocument("OF-1", 1, "A1");

            // With no row selected, the discard only logs a warning.
            window.btnDiscardDocument_Click(null, EventArgs.Empty);
            Assert.Equal("[WARNING]", window.dgvLog.Rows[0].Cells[1].Value);
            Assert.Equal(1, Execute("SELECT COUNT(*) FROM Erp_Integracao_Cab"));

            window.dgvDocuments.CurrentCell = window.dgvDocuments.Rows[0].Cells[0];
            Assert.Equal(1, window.dgvLines.RowCount);
            window.btnDiscardDocument_Click(null, EventArgs.Empty);

            Assert.Equal(0, Execute("SELECT (SELECT COUNT(*) FROM Erp_Integracao_Cab) + (SELECT COUNT(*) FROM Erp_Integracao_Lin)"));
            // A discarded document leaves a log row flagged true with an empty ERP number.
            Assert.Equal(true, Execute("SELECT bitDescartado FROM Erp_Integracao_Log WHERE intIdOrigem = @p0 AND strNumDocERP = ''", id));
        }
    }
}
