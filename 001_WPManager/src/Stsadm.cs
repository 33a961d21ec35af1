/*
 * Runs the SharePoint stsadm command-line tool to list, add, deploy and delete web part packs and
 * solutions. Each public method builds an argument string, quoting supplied values through
 * Utility.QuoteArgument, and passes it to Run. Run starts the tool hidden with both output streams
 * captured and returns its exit code along with the trimmed output and error text.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace WPManager {
  public class Stsadm
  {
    /// <summary>
    /// Built once from the programfiles environment variable. As a public static field, it can be
    /// reassigned before the first call.
    /// </summary>
    public static string StsadmPath = Environment.GetEnvironmentVariable("programfiles") + @"\Common Files\Microsoft Shared\web server extensions\12\BIN\stsadm.exe";

    private static int Run(string args, out string output, out string error)
    {
      using (Process pro = new Process())
      {
        ProcessStartInfo proInfo = new ProcessStartInfo(StsadmPath, args);
        proInfo.UseShellExecute = false;
        proInfo.RedirectStandardOutput = true;
        proInfo.RedirectStandardError = true;
        proInfo.WindowStyle = ProcessWindowStyle.Hidden;
        proInfo.CreateNoWindow = true;
        pro.StartInfo = proInfo;
        pro.Start();
        // stderr is read while stdout drains, so a tool that fills either pipe first never waits.
        Task<string> errorText = pro.StandardError.ReadToEndAsync();
        output = pro.StandardOutput.ReadToEnd().Trim();
        error = errorText.Result.Trim();
        pro.WaitForExit();
        return pro.ExitCode;
      }
    }

    public static int ListWebParts(out string output, out string error)
    {
      return Run("-o enumwppacks", out output, out error);
    }

    public static int DeleteWebPart(string name, out string output, out string error)
    {
      // name must contain a comma: the text before the first comma is the pack name and the rest
      // is the url. For example, pack.cab,siteurl gives -name "pack.cab" -url "siteurl".
      string cmd = "-o deletewppack -name " + Utility.QuoteArgument(name.Substring(0, name.IndexOf(",")))
        + " -url " + Utility.QuoteArgument(name.Substring(name.IndexOf(",") + 1));
      return Run(cmd, out output, out error);
    }

    public static int AddWebPartByCab(string cabname, bool gac, bool onesite, string url, out string output, out string error)
    {
      string globalOption = "";
      string urlOption = "";
      string cmd;
      if (gac)
        globalOption = " -globalinstall";
      if (onesite)
        urlOption = " -url " + Utility.QuoteArgument(url);
      // -force is always added. With gac true and onesite false, the command is -o addwppack
      // -filename "x.cab" -globalinstall -force.
      cmd = "-o addwppack -filename " + Utility.QuoteArgument(cabname) + urlOption + globalOption
        + " -force";
      return Run(cmd, out output, out error);
    }

    public static int AddSolution(string cabname, out string output, out string error)
    {
      string cmd = "-o addsolution -filename " + Utility.QuoteArgument(cabname);
      return Run(cmd, out output, out error);
    }

    public static int DeploySolution(string cabname, bool bFarm, string url, out string output, out string error)
    {
      string cmd = "-o deploysolution -local -name " + Utility.QuoteArgument(cabname);
      // A farm deployment targets all content urls; otherwise only the trimmed url is used.
      if (bFarm)
        cmd += " -allcontenturls";
      else
        cmd += " -url " + Utility.QuoteArgument(url.Trim());
      cmd += " -allowgacdeployment";
      cmd += " -force";
      return Run(cmd, out output, out error);
    }

    public static int DeleteSolution(string cabname, out string output, out string error)
    {
      string cmd = "-o deletesolution -name " + Utility.QuoteArgument(cabname);
      return Run(cmd, out output, out error);
    }
  }
}
