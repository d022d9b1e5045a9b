// Stand-in for the maker's Kcms library, which can't be had: queries over MySqlConnector (MariaDB).
using System;
using System.Collections.Generic;
using System.Data;
using Kcms.Functions;
using MySqlConnector;

namespace Kcms.Database
{
    public enum enmTypeDateField { Date, Time }

    public class DatabaseConnection
    {
        private readonly string connectionString;

        public DatabaseConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataSet AsDataset(string sql)
        {
            return AsDataset(sql, "Table");
        }

        public DataSet AsDataset(string sql, string tableName)
        {
            DataSet ds = new DataSet();
            using (MySqlConnection cn = new MySqlConnection(connectionString))
            using (MySqlDataAdapter da = new MySqlDataAdapter(sql, cn))
                da.Fill(ds, tableName);
            return ds;
        }

        /// <summary>The first column of the first row.</summary>
        public ConvertValue SQL(string sql)
        {
            using (MySqlConnection cn = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, cn))
            {
                cn.Open();
                return new ConvertValue(cmd.ExecuteScalar());
            }
        }

        public int ToModify(string sql)
        {
            return ToModify(sql, new object[0]);
        }

        /// <summary>Runs a statement whose values are the parameters @p0, @p1, ...</summary>
        internal int ToModify(string sql, IList<object> values)
        {
            using (MySqlConnection cn = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, cn))
            {
                for (int i = 0; i < values.Count; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        public DateTime DateTimeServer()
        {
            using (MySqlConnection cn = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = new MySqlCommand("SELECT NOW()", cn))
            {
                cn.Open();
                return Convert.ToDateTime(cmd.ExecuteScalar());
            }
        }

        /// <summary>The next free id, MAX(field) + 1; nothing is reserved.</summary>
        public int GeneratorID(string table, string field)
        {
            return SQL("SELECT COALESCE(MAX(" + field + "), 0) + 1 FROM " + table).ToInt();
        }
    }
}
