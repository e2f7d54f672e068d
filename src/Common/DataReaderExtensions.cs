using System;
using System.Data.SqlClient;

namespace zenbeno.Common
{
    public static class DataReaderExtensions
    {
        /// <summary>
        /// Value of the named column converted to T; a NULL column gives default(T).
        /// </summary>
        public static T GetValue<T>(this SqlDataReader reader, string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
