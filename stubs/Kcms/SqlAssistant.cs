// Stand-in for the maker's Kcms library, which can't be had: builds INSERT and UPDATE statements with parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using Kcms.Class;
using Kcms.Database;

namespace Kcms.Sql_Assistant
{
    public class SqlAssistant
    {
        private readonly DatabaseConnection db;
        private readonly List<string> names = new List<string>();
        private readonly List<object> values = new List<object>();

        public string Table;

        public SqlAssistant(DatabaseConnection db)
        {
            this.db = db;
        }

        public void Clear()
        {
            Table = "";
            names.Clear();
            values.Clear();
        }

        public void AddField(string name, object value)
        {
            names.Add(name);
            values.Add(value);
        }

        public void AddField(string name, enmTypeDateField type, DateTime value)
        {
            AddField(name, type == enmTypeDateField.Date ? (object)value.Date : value.TimeOfDay);
        }

        /// <summary>UPDATE Table SET ... followed by the caller's where text.</summary>
        public bool Update(string where)
        {
            return Run(() => db.ToModify("UPDATE " + Table + " SET " + string.Join(", ", names.Select((n, i) => n + " = @p" + i)) + " " + where, values));
        }

        public bool Insert(string keyField)
        {
            int id;
            return Insert(out id, keyField);
        }

        /// <summary>Inserts the fields with keyField set to the next free id, given back in id.</summary>
        public bool Insert(out int id, string keyField)
        {
            int next = 0;
            bool ok = Run(() =>
            {
                next = db.GeneratorID(Table, keyField);
                List<object> all = new List<object> { next };
                all.AddRange(values);
                string[] fields = new[] { keyField }.Concat(names).ToArray();
                return db.ToModify("INSERT INTO " + Table + " (" + string.Join(", ", fields) + ") VALUES ("
                    + string.Join(", ", fields.Select((n, i) => "@p" + i)) + ")", all);
            });
            id = ok ? next : 0;
            return ok;
        }

        private bool Run(Func<int> statement)
        {
            try
            {
                statement();
                return true;
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: SqlAssistant, tabela: " + Table + ", original_msg: " + ex.Message);
                return false;
            }
        }
    }
}
