/*
 * Appends one entry to the log file at path, creating the file if needed: the current time, the
 * content, then a dashed separator line.
 */
using System;
using System.IO;

namespace WPManager
{
    public class LogWriter
    {
        public static void Log(string path, string content)
        {
            StreamWriter sw = File.AppendText(path);

            sw.WriteLine(DateTime.Now);
            sw.WriteLine(content);
            sw.WriteLine("------------------------------------------");

            sw.Close();
        }
    }
}
