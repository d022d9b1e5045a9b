// Stand-in for the maker's Kcms library, which can't be had: the shared objects the program sets at its start.
using Kcms.Database;
using Kcms.LogEvents;
using Kcms.Sql_Assistant;

namespace Kcms.Class
{
    public static class Global
    {
        public static DatabaseConnection db;
        public static DatabaseConnection dbu;
        public static SqlAssistant sa;
        public static LogEvent le;
    }
}
