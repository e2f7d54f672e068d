/*
 * Reads and updates SQL Server integration queue tables for articles, document headers and
 * document lines, opening a new connection from SystemInfo's connection string in every method.
 * Rows whose intTentativas is 0 are loaded in batches as Article or DocumentHeader objects for
 * automatic processing. Rows with intTentativas above 0 are loaded as DataTables, or one at a time
 * by id, for manual handling. Incrementing the attempt counter moves a row from the first query to
 * the second, and finished rows are passed to stored procedures with a discard flag. Lines belong
 * to a header through intIdCab, and two lookups return email recipients and a suggested warehouse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using zenbeno.Common;
using zenbeno.Components;

namespace zenbeno
{
    class Database
    {

        private static int nLinesIntegrate = 50;

        /// <summary>
        /// Returns article queue rows with at least one attempt, up to the row cap, as an untyped
        /// DataTable whose columns are the table's own columns. An empty table comes back when
        /// nothing qualifies.
        /// </summary>
        public static DataTable GetArticlesToManualIntegrate()
        {
            DataTable dt = new DataTable();

            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                // TOP takes a variable only in its parenthesised form, which lets the cap be
                // passed as a parameter and not concatenated into the text.
                string query = @"SELECT TOP(@NLinesIntegrate) * FROM Erp_Integracao_Artigos WHERE intTentativas>0";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@NLinesIntegrate", nLinesIntegrate);

                conn.Open();
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dt);
                conn.Close();
                sda.Dispose();
            }
            return dt;
        }

        /// <summary>
        /// Loads one article queue row by intId into an Article, mapping each column by name
        /// through the generic GetValue helper on the reader. When no row has that id, a freshly
        /// constructed Article is returned, not null, so callers cannot tell a missing row from a
        /// match by a null check.
        /// </summary>
        internal static Article GetIndividualArticleToManualIntegrate(int id)
        {
            Article article = new Article();

            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"SELECT TOP(1) * FROM Erp_Integracao_Artigos WHERE intId=@Id";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@Id", id);

                conn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // TOP(1) means this loop runs at most once, and runs zero times when the id is
                    // absent.
                    while (reader.Read())
                    {

                        article.Id = reader.GetValue<int>("intId");
                        article.Abreviation = reader.GetValue<string>("strAbreviatura");
                        article.ArticleCode = reader.GetValue<string>("strCodArtigo");
                        article.ArticleName = reader.GetValue<string>("strNomeArtigo");
                        article.ArticleType = reader.GetValue<string>("strTipoArtigo");
                        article.BarCode = reader.GetValue<string>("strCodBarras");
                        article.Deleted = reader.GetValue<bool>("bitAnulado");
                        article.Devolution = reader.GetValue<bool>("bitDevolucao");
                        // Discount is read as float while the six prices are read as double, so
                        // the requested type differs per column.
                        article.Discount = reader.GetValue<float>("fltDesconto");
                        article.Family = reader.GetValue<string>("strFamilia");
                        article.GenerateLots = reader.GetValue<bool>("bitGereLotes");
                        article.GenerateSerialNumbers = reader.GetValue<bool>("bitGereNrsSerie");
                        article.ModificationDate = reader.GetValue<DateTime>("dtmAlteracao");
                        article.MovStock = reader.GetValue<bool>("bitMovStock");
                        article.Observations = reader.GetValue<string>("strObservacoes");
                        article.Provider = reader.GetValue<string>("strFornecedor");
                        article.Retention = reader.GetValue<bool>("bitRetencao");
                        article.Taxes = reader.GetValue<string>("strIVA");
                        article.UnityBuy = reader.GetValue<string>("strUnidadeCompra");
                        article.UnityGlobal = reader.GetValue<string>("strUnidade");
                        article.UnityIn = reader.GetValue<string>("strUnidadeEntrada");
                        article.UnityOut = reader.GetValue<string>("strUnidadeSaida");
                        article.UnitySale = reader.GetValue<string>("strUnidadeVenda");
                        article.PVP1 = reader.GetValue<double>("fltPVP1");
                        article.PVP2 = reader.GetValue<double>("fltPVP2");
                        article.PVP3 = reader.GetValue<double>("fltPVP3");
                        article.PVP4 = reader.GetValue<double>("fltPVP4");
                        article.PVP5 = reader.GetValue<double>("fltPVP5");
                        article.PVP6 = reader.GetValue<double>("fltPVP6");
                    }

                    // Closing the connection here also ends the open reader, and both usings then
                    // dispose what is already closed.
                    conn.Close();
                }
            }

            return article;
        }

        /// <summary>
        /// Same batch read as the article manual query, but over document headers with at least one
        /// attempt, capped by the shared row count.
        /// </summary>
        public static DataTable GetDocumentsToManualIntegrate()
        {
            DataTable dt = new DataTable();

            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"SELECT TOP(@NLinesIntegrate) * FROM Erp_Integracao_Cab WHERE intTentativas > 0";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@NLinesIntegrate", nLinesIntegrate);

                conn.Open();
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dt);
                conn.Close();
                sda.Dispose();
            }
            return dt;
        }

        /// <summary>
        /// Returns every line whose intIdCab equals the given header id, with no row cap, as a
        /// DataTable; an id with no lines gives an empty table.
        /// </summary>
        public static DataTable GetDocumentsLinesToManualIntegrate(int idCab)
        {
            DataTable dt = new DataTable();

            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"SELECT * FROM Erp_Integracao_Lin WHERE intIdCab = @idCab";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@IdCab", idCab);

                conn.Open();
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dt);
                conn.Close();
                sda.Dispose();
            }
            return dt;
        }

        /// <summary>
        /// Loads one header row by intId into a DocumentHeader, leaving its lines to be fetched
        /// separately with the same id. A missing id yields a default DocumentHeader instead of
        /// null.
        /// </summary>
        internal static Components.Document.DocumentHeader GetIndividualDocumentToManualIntegrate(int id)
        {
            Components.Document.DocumentHeader document = new Components.Document.DocumentHeader();

            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"SELECT TOP(1) * FROM Erp_Integracao_Cab WHERE intId=@Id";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@Id", id);

                conn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        document.Id = reader.GetValue<int>("intId");
                        document.TypeDoc = reader.GetValue<string>("strTipoDoc");
                        // Serie does not come from the row; every header takes the exercise value
                        // from SystemInfo.
                        document.Serie = SystemInfo.ERP_Exercise;
                        document.Date = reader.GetValue<DateTime>("dtmDocumento");
                        // DueDate is filled from the same dtmDocumento column as Date, so both
                        // hold the document date.
                        document.DueDate = reader.GetValue<DateTime>("dtmDocumento");
                        document.Entity = reader.GetValue<string>("strCliente");
                        document.Article = reader.GetValue<string>("strArtigo");
                        document.Quantity = reader.GetValue<double>("fltQuantidade");
                        document.DocCybeZo = reader.GetValue<string>("strDocCybeZo");
                        document.Observations = reader.GetValue<string>("strObservacoes");
                    }

                    conn.Close();
                }
            }

            return document;
        }

        /// <summary>
        /// Fetches articles never attempted, those with intTentativas equal to 0, up to the row
        /// cap. Each row becomes its own Article in the list, which is empty when the queue has no
        /// new rows. A row whose intTentativas is NULL matches neither this query nor the manual
        /// one.
        /// </summary>
        public static List<Article> GetArticlesToIntegrate()
        {
            List<Article> listArticles = new List<Article>();

            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"SELECT TOP(@NLinesIntegrate) * FROM Erp_Integracao_Artigos WHERE intTentativas=0";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@NLinesIntegrate", nLinesIntegrate);

                conn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {

                        // A new object per row keeps list entries independent; reusing one
                        // instance would make every entry point to the last row.
                        Article article = new Article();
                        article.Id = reader.GetValue<int>("intId");
                        article.Abreviation = reader.GetValue<string>("strAbreviatura");
                        article.ArticleCode = reader.GetValue<string>("strCodArtigo");
                        article.ArticleName = reader.GetValue<string>("strNomeArtigo");
                        article.ArticleType = reader.GetValue<string>("strTipoArtigo");
                        article.BarCode = reader.GetValue<string>("strCodBarras");
                        article.Deleted = reader.GetValue<bool>("bitAnulado");
                        article.Devolution = reader.GetValue<bool>("bitDevolucao");
                        article.Discount = reader.GetValue<float>("fltDesconto");
                        article.Family = reader.GetValue<string>("strFamilia");
                        article.GenerateLots = reader.GetValue<bool>("bitGereLotes");
                        article.GenerateSerialNumbers = reader.GetValue<bool>("bitGereNrsSerie");
                        article.ModificationDate = reader.GetValue<DateTime>("dtmAlteracao");
                        article.MovStock = reader.GetValue<bool>("bitMovStock");
                        article.Observations = reader.GetValue<string>("strObservacoes");
                        article.Provider = reader.GetValue<string>("strFornecedor");
                        article.Retention = reader.GetValue<bool>("bitRetencao");
                        article.Taxes = reader.GetValue<string>("strIVA");
                        article.UnityBuy = reader.GetValue<string>("strUnidadeCompra");
                        article.UnityGlobal = reader.GetValue<string>("strUnidade");
                        article.UnityIn = reader.GetValue<string>("strUnidadeEntrada");
                        article.UnityOut = reader.GetValue<string>("strUnidadeSaida");
                        article.UnitySale = reader.GetValue<string>("strUnidadeVenda");
                        article.PVP1 = reader.GetValue<double>("fltPVP1");
                        article.PVP2 = reader.GetValue<double>("fltPVP2");
                        article.PVP3 = reader.GetValue<double>("fltPVP3");
                        article.PVP4 = reader.GetValue<double>("fltPVP4");
                        article.PVP5 = reader.GetValue<double>("fltPVP5");
                        article.PVP6 = reader.GetValue<double>("fltPVP6");
                        listArticles.Add(article);
                    }

                    conn.Close();
                }
            }
            return listArticles;
        }

        /// <summary>
        /// Fetches document headers never attempted, up to the row cap, and maps each row to a
        /// DocumentHeader with the same column mapping as the single-header read. The headers carry
        /// no lines; callers pass each Id to GetLinesToIntegrate.
        /// </summary>
        public static List<Components.Document.DocumentHeader> GetDocumentsToIntegrate()
        {
            List<Components.Document.DocumentHeader> listDocuments = new List<Components.Document.DocumentHeader>();

            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"SELECT TOP(@NLinesIntegrate) * FROM Erp_Integracao_Cab WHERE intTentativas=0";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@NLinesIntegrate", nLinesIntegrate);

                conn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Components.Document.DocumentHeader document = new Components.Document.DocumentHeader();
                        document.Id = reader.GetValue<int>("intId");
                        document.TypeDoc = reader.GetValue<string>("strTipoDoc");
                        document.Serie = SystemInfo.ERP_Exercise;
                        document.Date = reader.GetValue<DateTime>("dtmDocumento");
                        document.DueDate = reader.GetValue<DateTime>("dtmDocumento");
                        document.Entity = reader.GetValue<string>("strCliente");
                        document.Article = reader.GetValue<string>("strArtigo");
                        document.Quantity = reader.GetValue<double>("fltQuantidade");
                        document.DocCybeZo = reader.GetValue<string>("strDocCybeZo");
                        document.Observations = reader.GetValue<string>("strObservacoes");
                        listDocuments.Add(document);
                    }

                    conn.Close();
                }
            }
            return listDocuments;
        }

        /// <summary>
        /// Builds the line objects for one header id from every matching row, with no cap. Columns
        /// map one to one onto DocumentLine fields, and the result is empty when the header has no
        /// lines.
        /// </summary>
        public static List<Components.Document.DocumentLine> GetLinesToIntegrate(int id)
        {
            List<Components.Document.DocumentLine> listDocumentsLines = new List<Components.Document.DocumentLine>();

            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"SELECT * FROM Erp_Integracao_Lin WHERE intIdCab = @IdCab";
                SqlCommand cmd = new SqlCommand(query, conn);
                // The id argument is bound to @IdCab, the name the query text uses.
                cmd.Parameters.AddWithValue("@IdCab", id);

                conn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Components.Document.DocumentLine documentLine = new Components.Document.DocumentLine();
                        documentLine.Article = reader.GetValue<string>("strCodArtigo");
                        documentLine.Quantity = reader.GetValue<double>("fltQuantidade");
                        documentLine.Warehouse = reader.GetValue<string>("strArmazem");
                        documentLine.WarehouseTarget = reader.GetValue<string>("strArmazemDestino");
                        documentLine.Lot = reader.GetValue<string>("strLote");
                        documentLine.Price = reader.GetValue<double>("fltPrecoUnitario");
                        documentLine.Unity = reader.GetValue<string>("strUnidade");
                        documentLine.Discount = reader.GetValue<double>("fltDesconto");
                        documentLine.DocExterno = reader.GetValue<string>("strDocExterno");

                        listDocumentsLines.Add(documentLine);
                    }

                    conn.Close();
                }
            }
            return listDocumentsLines;
        }

        /// <summary>
        /// Adds one to a header's attempt counter. COALESCE treats NULL as 0, so NULL becomes 1, 0
        /// becomes 1 and 3 becomes 4. Once a row leaves 0, GetDocumentsToIntegrate no longer
        /// returns it and GetDocumentsToManualIntegrate does. The method returns true even when no
        /// row has that id; SQL errors surface as exceptions.
        /// </summary>
        public static bool IncrementAttemptsDocuments(int id)
        {
            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"UPDATE Erp_Integracao_Cab SET intTentativas = (COALESCE(intTentativas, 0) + 1) WHERE intId = @IdCab";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@IdCab", id);

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            return true;
        }

        /// <summary>
        /// Article counterpart of the header increment, with the same NULL handling and the same
        /// move from the automatic query to the manual one. True is returned whether or not a row
        /// matched.
        /// </summary>
        public static bool IncrementAttemptsArticles(int id)
        {
            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"UPDATE Erp_Integracao_Artigos SET intTentativas = (COALESCE(intTentativas, 0) + 1) WHERE intId = @Id";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@Id", id);

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            return true;
        }

        /// <summary>
        /// Runs the document removal stored procedure with the header id, the discard flag and the
        /// document number. What happens to the queue and log rows is decided inside the procedure.
        /// The method returns true whenever the call does not throw.
        /// </summary>
        public static bool RemoveQueueDocuments(int id, string docNumber, bool discard = false)
        {
            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                String spName = @"SP_ERP_Integracao_Driver_RemoveDocumentForLog";
                SqlCommand cmd = new SqlCommand(spName, conn);
                // Marking the command as a stored procedure makes spName be taken as a procedure
                // name with named parameters, not as SQL text.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@IdCab", id);
                cmd.Parameters.AddWithValue("@Discard", discard);
                cmd.Parameters.AddWithValue("@DocNumber", docNumber);
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            return true;
        }

        /// <summary>
        /// Runs the article removal stored procedure with the article id and the discard flag;
        /// unlike the document version it takes no document number. It returns true whenever the
        /// call does not throw.
        /// </summary>
        public static bool RemoveQueueArticles(int id, bool discard = false)
        {
            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                String spName = @"SP_ERP_Integracao_Driver_RemoveArticleForLog";
                SqlCommand cmd = new SqlCommand(spName, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@Id", id);
                cmd.Parameters.AddWithValue("@Discard", discard);
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            return true;
        }

        public static string PesquisaEmailEnvio()
        {
            string emails = "";

            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"SELECT strEmailDestinatarios FROM Tbl_Emails WHERE strCodAcao = @texto";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@texto", "ErroIntegracaoDriver");

                conn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        emails = reader.GetValue<string>("strEmailDestinatarios");
                    }

                    conn.Close();
                }
            }

            return emails;
        }

        /// <summary>
        /// Unlike the rest of the class this is an instance method, so it needs a Database object.
        /// It returns the ArmazemSugestao value for the given article from the view. An article
        /// missing from the view gives string.Empty, and several matching rows leave the last one
        /// read.
        /// </summary>
        public string GetArmazemERP(string Artigo)
        {
            String WH = string.Empty;
            using (SqlConnection conn = new SqlConnection(SystemInfo.CybeZo_SQL_Database_ConnectionString))
            {
                string query = @"SELECT [ArmazemSugestao] FROM [USR_RST3_VIEW_ERP_Artigos] WHERE Artigo = @Artigo";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@Artigo",Artigo);

                conn.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        WH = reader.GetValue<string>("ArmazemSugestao");
                    }

                    conn.Close();
                }
            }
            return WH;
        }
    }
}
