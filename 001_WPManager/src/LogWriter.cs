/*
 * Appends an entry to a text file, creating the file if it is missing: the current time, the
 * content, then a dashed separator line.
 */
using System;
using System.IO;

namespace WPManager {
  public class LogWriter
  {
    public static void Log(string path, string content)
    {
      StreamWriter writer = File.AppendText(path);
      writer.WriteLine(DateTime.Now);
      writer.WriteLine(content);
      writer.WriteLine("------------------------------------------");
      writer.Close();
    }
  }
}
