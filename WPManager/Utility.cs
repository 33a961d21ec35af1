/*
 * Wraps the Windows tools iisreset, makecab and extrac32, plus two form helpers. Each tool runs
 * without a shell or a window, and the call blocks until the tool exits, so the calling UI thread
 * waits for it.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace WPManager
{
    public class Utility
    {
        public static void GotoEnd(TextBox tb)
        {
            // Math.Max keeps the caret at 0 when the text is empty. DoEvents lets the box repaint
            // while long work continues on the UI thread.
            tb.SelectionStart = Math.Max(0, tb.Text.Length - 1);
            tb.ScrollToCaret();
            Application.DoEvents();
        }
        public static void IISReset()
        {
            Process process = new Process();
            ProcessStartInfo startinfo = new ProcessStartInfo("iisreset");

            startinfo.UseShellExecute = false;
            startinfo.RedirectStandardOutput = true;
            startinfo.WindowStyle = ProcessWindowStyle.Hidden;
            startinfo.CreateNoWindow = true;

            process.StartInfo = startinfo;
            process.Start();

            process.WaitForExit();
        }

        /// <summary>
        /// /f makes makecab read its directives from the given file. The exit code and the trimmed
        /// standard output go back to the caller.
        /// </summary>
        public static int MakeCab(string makefile, out string output)
        {
            Process process = new Process();
            ProcessStartInfo startinfo = new ProcessStartInfo("makecab", "/f \"" + makefile + "\"");

            startinfo.CreateNoWindow = true;
            startinfo.UseShellExecute = false;
            startinfo.RedirectStandardOutput = true;

            process.StartInfo = startinfo;
            process.Start();

            output = process.StandardOutput.ReadToEnd().Trim();

            process.WaitForExit();

            return process.ExitCode;
        }

        public static void ExtractCab(string cabfile, string path)
        {
            Process process = new Process();
            // Unpacks every file in cabfile into the path folder, overwriting existing files
            // without a prompt; no result is returned.
            ProcessStartInfo startinfo = new ProcessStartInfo("extrac32", "/Y /E /L \"" + path + "\" \"" + cabfile + "\"");

            startinfo.CreateNoWindow = true;
            startinfo.UseShellExecute = false;

            process.StartInfo = startinfo;
            process.Start();

            process.WaitForExit();
        }

        public static void Egg(WPManageForm form)
        {
            // On two fixed days of the year, replaces the text after the last hyphen in the window
            // title with a fixed suffix.
            DateTime dt = DateTime.Today;
            //1/23
            if (dt.Month == 1 && dt.Day == 23)
            {
                string basetxt = form.Text.Substring(0, form.Text.LastIndexOf("-"));
                form.Text = basetxt + "- PixelFox";
            }

            //12/19
            if (dt.Month == 12 && dt.Day == 19)
            {
                string basetxt = form.Text.Substring(0, form.Text.LastIndexOf("-"));
                form.Text = basetxt + "- NovaKite";
            }
        }
    }
}
