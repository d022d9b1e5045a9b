using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Kcms.Class;
using Kcms.Database;
using Kcms.LogEvents;
using Kcms.Sql_Assistant;

namespace SGU
{
    public static class Program
    {
        /// <summary>
        /// Opens "Controle de Acesso", or "Definições de Senhas" when the first argument is "senhas".
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Connect(ConfigurationManager.ConnectionStrings["SGU"].ConnectionString);
            if (args.Length > 0 && args[0] == "senhas")
                Application.Run(new Cadastro.DefinicoesSenhas());
            else
                Application.Run(new frmConfig { DB = Global.db });
        }

        /// <summary>
        /// Sets the shared connection, SQL assistant and log that the screens use.
        /// </summary>
        public static void Connect(string connectionString)
        {
            Global.db = new DatabaseConnection(connectionString);
            Global.dbu = Global.db;
            Global.sa = new SqlAssistant(Global.db);
            Global.le = new LogEvent(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SGU.log"));
        }
    }
}
