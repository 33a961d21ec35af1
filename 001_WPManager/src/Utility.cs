/*
 * Helpers shared by the form and the packaging code: scrolling a text box, quoting command-line
 * arguments, and running the iisreset, makecab and extrac32 tools hidden, each call waiting until
 * its tool exits.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace WPManager {
  public class Utility
  {
    public static void GotoEnd(TextBox tb)
    {
      // Puts the caret on the last character, clamped to zero for an empty box. DoEvents then lets
      // the box repaint while the caller is still busy.
      tb.SelectionStart = Math.Max(0, tb.Text.Length - 1);
      tb.ScrollToCaret();
      Application.DoEvents();
    }

    public static string QuoteArgument(string value)
    {
      if (value == null)
        value = "";
      // Embedded quotes are removed and trailing backslashes trimmed, because a backslash right
      // before the closing quote would escape it. For example, C:\dir\ becomes "C:\dir", and null
      // becomes "".
      return "\"" + value.Replace("\"", "").TrimEnd('\\') + "\"";
    }

    public static void IISReset()
    {
      Process pro = new Process();
      ProcessStartInfo proInfo = new ProcessStartInfo("iisreset");
      proInfo.UseShellExecute = false;
      proInfo.RedirectStandardOutput = true;
      proInfo.WindowStyle = ProcessWindowStyle.Hidden;
      proInfo.CreateNoWindow = true;
      pro.StartInfo = proInfo;
      pro.Start();
      pro.WaitForExit();
    }

    public static int MakeCab(string makefile, out string output)
    {
      Process pro = new Process();
      ProcessStartInfo proInfo = new ProcessStartInfo("makecab", "/f " + QuoteArgument(makefile));
      proInfo.CreateNoWindow = true;
      proInfo.UseShellExecute = false;
      proInfo.RedirectStandardOutput = true;
      pro.StartInfo = proInfo;
      pro.Start();
      output = pro.StandardOutput.ReadToEnd().Trim();
      pro.WaitForExit();
      return pro.ExitCode;
    }

    public static void ExtractCab(string cabfile, string path)
    {
      Process pro = new Process();
      // /L names the target folder. Nothing here reports failure, so callers check afterwards
      // whether that folder exists.
      ProcessStartInfo proInfo = new ProcessStartInfo("extrac32", "/Y /E /L " + QuoteArgument(path) + " " + QuoteArgument(cabfile));
      proInfo.CreateNoWindow = true;
      proInfo.UseShellExecute = false;
      pro.StartInfo = proInfo;
      pro.Start();
      pro.WaitForExit();
    }

    public static void Egg(WPManageForm form)
    {
      DateTime dt = DateTime.Today;
      string temp = "";
      // On two fixed days of the year, the window title from its last hyphen onward is replaced by
      // a fixed suffix.
      if (dt.Month == 1 && dt.Day == 23)
      {
         temp = form.Text.Substring(0, form.Text.LastIndexOf("-"));
        form.Text = temp + "- EllaVia";
      }
      else if (dt.Month == 12 && dt.Day == 19)
      {
        temp = form.Text.Substring(0, form.Text.LastIndexOf("-"));
        form.Text = temp + "- JalreTra";
      }
    }
  }
}
