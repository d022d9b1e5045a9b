// Stand-in for the maker's Kcms library, which can't be had: conversions of database values.
using System;
using System.Data;

namespace Kcms.Functions
{
    public class ConvertValue
    {
        private readonly object value;

        public ConvertValue(object value)
        {
            this.value = value;
        }

        public int ToInt()
        {
            return IntOf(value);
        }

        public override string ToString()
        {
            return TextOf(value);
        }

        public static int ToInt(string value)
        {
            return IntOf(value);
        }

        public static int ToInt(string field, int row, DataSet ds)
        {
            return IntOf(ds.Tables[0].Rows[row][field]);
        }

        public static int ToInt(string field, DataSet ds)
        {
            return ToInt(field, 0, ds);
        }

        public static string ToString(string field, int row, DataSet ds)
        {
            return TextOf(ds.Tables[0].Rows[row][field]);
        }

        public static string ToString(string field, DataSet ds)
        {
            return ToString(field, 0, ds);
        }

        /// <summary>Flags are stored as "S" or "N".</summary>
        public static bool ToBool(string field, DataSet ds)
        {
            return ToString(field, ds) == "S";
        }

        private static string TextOf(object value)
        {
            return (value == null || value is DBNull) ? "" : value.ToString();
        }

        private static int IntOf(object value)
        {
            return TextOf(value) == "" ? 0 : Convert.ToInt32(value);
        }
    }
}
