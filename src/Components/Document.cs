/*
 * Models a business document as a header with a list of lines, both nested inside an otherwise
 * empty Document class. Callers build a DocumentHeader, then add DocumentLine objects to its lines
 * list; the header's full constructor prepares that list, and lines keep no reference back to
 * their header.
 */
using System;
using System.Collections.Generic;

namespace zenbeno.Components
{
    public class Document
    {
        public Document() { }

        public class DocumentHeader
        {
            public int Id;
            public string TypeDoc;
            public string Serie;
            public DateTime Date;
            public DateTime DueDate;
            public string Entity;
            public string Article;
            public double Quantity;
            public string DocCybeZo;
            public string Observations;
            /// <summary>
            /// Only the full constructor creates this list; after the parameterless constructor it
            /// is null and must be assigned before lines are added.
            /// </summary>
            public List<DocumentLine> lines;

            public DocumentHeader() { }
            public DocumentHeader(int id, string typeDoc, string serie, DateTime date, DateTime dueDate, string entity, string article, double quantity, string doccybezo, string observations)
            {
                this.Id = id;
                this.TypeDoc = typeDoc;
                this.Serie = serie;
                this.Date = date;
                this.DueDate = dueDate;
                this.Entity = entity;
                this.Article = article;
                this.Quantity = quantity;
                this.DocCybeZo = doccybezo;
                this.Observations = observations;
                // Starts empty so lines can be added right away.
                this.lines = new List<DocumentLine>();
            }
        }

        public class DocumentLine
        {
            public string Article;
            public string Warehouse;
            /// <summary>
            /// Kept next to Warehouse so one line can name both a source and a target warehouse.
            /// </summary>
            public string WarehouseTarget;
            public double Quantity;
            public string Lot;
            public double Price;
            public string Unity;
            public double Discount;
            public string DocExterno;

            /// <summary>
            /// Leaves strings null and numbers at zero for callers that set fields one by one.
            /// </summary>
            public DocumentLine() { }
            public DocumentLine(string article, string warehouse, string warehousetarget, double quantity, string lot, double price, string unity, double discount, string docexterno)
            {
                this.Article = article;
                this.Warehouse = warehouse;
                this.WarehouseTarget = warehousetarget;
                this.Quantity = quantity;
                this.Lot = lot;
                this.Price = price;
                this.Unity = unity;
                this.Discount = discount;
                this.DocExterno = docexterno;
            }
        }
    }
}
