/*
 * Holds one article record as a plain data object with public fields; the full constructor copies
 * each argument into the field of the same name, converting taxes to text and discount to single
 * precision on the way.
 */
using System;

namespace zenbeno.Components
{
    public class Article
    {
        public int Id;

        public string ArticleCode;

        public string ArticleName;

        public string BarCode;

        public string UnityGlobal;

        public string UnityBuy;

        public string UnitySale;

        public string UnityIn;

        public string UnityOut;

        /// <summary>
        /// Stored as text; the full constructor fills it from a double through ToString, so its
        /// format follows the current culture, for example 23.5 may become "23,5".
        /// </summary>
        public string Taxes;

        /// <summary>
        /// Single precision, so a value taken from the double constructor argument keeps only about
        /// seven significant digits.
        /// </summary>
        public float Discount;

        public string Provider;

        public bool Deleted;

        public bool MovStock;

        public bool GenerateSerialNumbers;

        public bool GenerateLots;

        public bool Retention;

        public bool Devolution;

        public string Observations;

        public DateTime ModificationDate;

        public string Abreviation;

        public string Family;

        public string ArticleType;

        /// <summary>
        /// The six numbered price fields are copied unchanged from the constructor arguments with
        /// the matching number.
        /// </summary>
        public double PVP1;

        public double PVP2;

        public double PVP3;

        public double PVP4;

        public double PVP5;

        public double PVP6;

        /// <summary>
        /// Leaves every field at its default: null strings, zero numbers, false flags and
        /// DateTime.MinValue for the date.
        /// </summary>
        public Article()
        {
        }

        public Article(int Id, string ArticleCode, string ArticleName, string BarCode, string UnityGlobal, string UnityBuy, string UnitySale, string UnityIn, string UnityOut, double ReferencePriceBuy, double Taxes, double Discount, string Provider, bool Deleted, bool MovStock, bool GenerateSerialNumbers, bool GenerateLots, bool Retention, bool Devolution, string Observations, DateTime CreationDate, DateTime ModificationDate, string Abreviation, string Family, string ArticleType, double PVP1, double PVP2, double PVP3, double PVP4, double PVP5, double PVP6)
        {
            this.Id = Id;
            this.ArticleCode = ArticleCode;
            this.ArticleName = ArticleName;
            this.BarCode = BarCode;
            this.UnityGlobal = UnityGlobal;
            this.UnityBuy = UnityBuy;
            this.UnitySale = UnitySale;
            this.UnityIn = UnityIn;
            this.UnityOut = UnityOut;
            this.Taxes = Taxes.ToString();
            // Narrowing cast; 12.345678901 is stored as about 12.34568.
            this.Discount = (float)Discount;
            this.Provider = Provider;
            this.Deleted = Deleted;
            this.MovStock = MovStock;
            this.GenerateSerialNumbers = GenerateSerialNumbers;
            this.GenerateLots = GenerateLots;
            this.Retention = Retention;
            this.Devolution = Devolution;
            this.Observations = Observations;
            this.ModificationDate = ModificationDate;
            this.Abreviation = Abreviation;
            this.Family = Family;
            this.ArticleType = ArticleType;
            this.PVP1 = PVP1;
            this.PVP2 = PVP2;
            this.PVP3 = PVP3;
            this.PVP4 = PVP4;
            this.PVP5 = PVP5;
            this.PVP6 = PVP6;
        }
    }
}
