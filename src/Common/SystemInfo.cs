using System.Configuration;

namespace zenbeno.Common
{
    /// <summary>
    /// Settings read from App.config.
    /// </summary>
    public static class SystemInfo
    {
        public static string CybeZo_SQL_Database_ConnectionString
            = ConfigurationManager.ConnectionStrings["CybeZo_SQL_Database"].ConnectionString;

        /// <summary>
        /// The ERP series every integrated document gets.
        /// </summary>
        public static string ERP_Exercise = ConfigurationManager.AppSettings["ERP_Exercise"];

        /// <summary>
        /// Folder of the log files; empty when unset.
        /// </summary>
        public static string LOGPATH = ConfigurationManager.AppSettings["LOGPATH"] ?? string.Empty;
    }
}
