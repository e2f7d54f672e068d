// Stand-in for the ERP's engine, which a real install provides in the ERP's install folder
// (%PERCURSOSGP100%). It is not the ERP: it keeps what it is given in memory, numbers documents
// per type and series, and refuses what the ERP refuses with an exception that says why.
using System;
using System.Collections.Generic;

namespace Erp
{
    public class ErpArticle
    {
        public string Code, Name, BarCode, Unit, PurchaseUnit, SaleUnit, InUnit, OutUnit, Vat, Supplier;
        public string Observations, Abbreviation, Family, Type;
        public float Discount;
        public bool Cancelled, MovesStock, SerialNumbers, Lots, Withholding, Returns;
        public DateTime Modified;
        public double[] Prices;
    }

    public class ErpDocumentLine
    {
        public string Article, Warehouse, TargetWarehouse, Lot, Unit, ExternalDocument;
        public double Quantity, Price, Discount;
    }

    public class ErpDocument
    {
        public string TypeDoc, Serie, Entity, Article, ExternalDocument, Observations;
        public DateTime Date, DueDate;
        public double Quantity;
        public List<ErpDocumentLine> Lines = new List<ErpDocumentLine>();
    }

    public class ErpEngine
    {
        private readonly Dictionary<string, ErpArticle> articles = new Dictionary<string, ErpArticle>();
        private readonly Dictionary<string, int> lastNumbers = new Dictionary<string, int>();
        private readonly List<ErpDocument> documents = new List<ErpDocument>();

        /// <summary>
        /// Creates the article, or updates the one with the same code.
        /// </summary>
        public void SaveArticle(ErpArticle article)
        {
            if (string.IsNullOrWhiteSpace(article.Code))
                throw new InvalidOperationException("The article has no code.");
            lock (articles)
                articles[article.Code] = article;
        }

        /// <summary>
        /// Saves the document and returns its number: "TypeDoc Serie/n".
        /// </summary>
        public string SaveDocument(ErpDocument document)
        {
            if (document.Lines.Count == 0)
                throw new InvalidOperationException("The document has no lines.");
            for (int i = 0; i < document.Lines.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(document.Lines[i].Article))
                    throw new InvalidOperationException("Line " + (i + 1) + " of the document has no article.");
            }
            lock (documents)
            {
                string key = document.TypeDoc + " " + document.Serie;
                int number;
                lastNumbers.TryGetValue(key, out number);
                lastNumbers[key] = ++number;
                documents.Add(document);
                return key + "/" + number;
            }
        }
    }
}
