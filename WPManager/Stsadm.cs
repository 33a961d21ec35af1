/*
 * Runs the SharePoint stsadm command-line tool with arguments built for each operation. Every
 * public method composes an argument string and passes it to Run. Run starts the tool hidden with
 * its output redirected, waits for it to finish and returns its exit code together with the
 * trimmed standard output and error text.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace WPManager
{
    public class Stsadm
    {
        /// <summary>
        /// It is public and static, so it can be changed before any call; it is built from the
        /// programfiles environment variable.
        /// </summary>
        public static string StsadmPath = Environment.GetEnvironmentVariable("programfiles")
                                        + "\\Common Files\\Microsoft Shared\\web server extensions\\12\\BIN\\stsadm.exe";
        private static int Run(string args, out string output, out string error)
        {
            using (Process process = new Process())
            {
                ProcessStartInfo startinfo = new ProcessStartInfo(StsadmPath, args);

                startinfo.UseShellExecute = false;
                startinfo.RedirectStandardOutput = true;
                startinfo.RedirectStandardError = true;
                startinfo.WindowStyle = ProcessWindowStyle.Hidden;
                startinfo.CreateNoWindow = true;

                process.StartInfo = startinfo;
                process.Start();

                // Standard error is read while standard output is drained, so a tool that fills
                // either pipe first never waits on the other.
                Task<string> errortext = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd().Trim();
                error = errortext.Result.Trim();

                process.WaitForExit();

                return process.ExitCode;
            }
        }

        /// <summary>
        /// Removes any double quote inside the value and wraps the value in quotes, so spaces stay
        /// inside one argument. A null value becomes an empty quoted string.
        /// </summary>
        private static string Quote(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "") + "\"";
        }

        public static int ListWebParts(out string output, out string error)
        {            
            return Run("-o enumwppacks", out output, out error);
        }

        /// <summary>
        /// name must hold the pack and the site as pack,site: the text before the first comma is
        /// the pack name and the rest is the url. Without a comma, IndexOf returns -1 and Substring
        /// throws.
        /// </summary>
        public static int DeleteWebPart(string name, out string output, out string error)
        {
            string args = "-o deletewppack -name " + Quote(name.Substring(0, name.IndexOf(",")))
                        + " -url " + Quote(name.Substring(name.IndexOf(",") + 1));

            return Run(args, out output, out error);
        }

        /// <summary>
        /// Example: gac true and onesite false give -o addwppack -filename "X.cab" -globalinstall
        /// -force. url is used only when onesite is set.
        /// </summary>
        public static int AddWebPartByCab(string cabname, bool gac, bool onesite, string url, out string output, out string error)
        {
            string globalinstall = "";
            string site = "";

            if (gac)
            {
                globalinstall = " -globalinstall";
            }
            if (onesite)
            {
                site = " -url " + Quote(url);
            }

            string args = "-o addwppack -filename \"" + cabname + "\"" + site + globalinstall + " -force";

            return Run(args, out output, out error);
        }

        public static int AddSolution(string cabname, out string output, out string error)
        {
            string args = "-o addsolution -filename \"" + cabname + "\"";
            return Run(args, out output, out error);
        }

        /// <summary>
        /// Deploys an added solution locally, either to every content url when bFarm is set or to
        /// one trimmed url. GAC deployment is always allowed and the deployment is always forced.
        /// </summary>
        public static int DeploySolution(string cabname, bool bFarm, string url, out string output, out string error)
        {
            string args = "-o deploysolution -local -name " + Quote(cabname);
            if (bFarm)
            {
                args += " -allcontenturls";
            }
            else
            {
                args += " -url " + Quote(url.Trim());
            }
            args += " -allowgacdeployment";
            args += " -force";

            return Run(args, out output, out error);
        }

        public static int DeleteSolution(string cabname, out string output, out string error)
        {
            string args = "-o deletesolution -name " + Quote(cabname);

            return Run(args, out output, out error);
        }
    }
}
