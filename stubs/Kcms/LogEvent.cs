// Stand-in for the maker's Kcms library, which can't be had: appends dated lines to a log file.
using System;
using System.IO;

namespace Kcms.LogEvents
{
    public class LogEvent
    {
        private readonly string path;

        public LogEvent(string path)
        {
            this.path = path;
        }

        public void Save(string message)
        {
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}
