using System;
using System.Data.SqlClient;
using Xunit;
using zenbeno.Common;

// The tests share the stand-in's data file and the Logger's window.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zenbeno.Tests
{
    /// <summary>
    /// Tests on the SQL Server stand-in that the test command starts: each starts on empty queues,
    /// with a main window as the Logger's form.
    /// </summary>
    public abstract class QueueTest : IDisposable
    {
        protected readonly ERPService window = new ERPService();

        protected QueueTest()
        {
            foreach (string table in new[] { "Erp_Integracao_Artigos", "Erp_Integracao_Cab", "Erp_Integracao_Lin", "Erp_Integracao_Log", "Tbl_Emails", "ERP_Artigos" })
                Execute("DELETE FROM " + table);
            _ = window.Handle;
            Logger.mainForm = window;
        }

        public void Dispose()
        {
            Logger.mainForm = null;
            window.Dispose();
        }

        /// <summary>
        /// Runs the SQL with the values as @p0, @p1, ...; returns the first column of the first row.
        /// </summary>
        protected static object Execute(string sql, params object[] values)
        {
            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        protected static int AddArticle(string code, object attempts)
        {
            return Convert.ToInt32(Execute("INSERT INTO Erp_Integracao_Artigos (strCodArtigo, intTentativas) VALUES (@p0, @p1); "
                + "SELECT MAX(intId) FROM Erp_Integracao_Artigos", code, attempts));
        }

        /// <summary>
        /// A header with one line per article given.
        /// </summary>
        protected static int AddDocument(string docCybeZo, object attempts, params string[] lineArticles)
        {
            int id = Convert.ToInt32(Execute("INSERT INTO Erp_Integracao_Cab (strTipoDoc, dtmDocumento, strDocCybeZo, intTentativas) "
                + "VALUES ('GT', @p0, @p1, @p2); SELECT MAX(intId) FROM Erp_Integracao_Cab", new DateTime(2026, 12, 1), docCybeZo, attempts));
            foreach (string article in lineArticles)
                Execute("INSERT INTO Erp_Integracao_Lin (intIdCab, strCodArtigo, fltQuantidade) VALUES (@p0, @p1, 2)", id, article);
            return id;
        }
    }
}
