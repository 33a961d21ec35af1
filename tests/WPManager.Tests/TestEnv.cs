using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WPManager.Tests
{
    /// <summary>
    /// Points the program at the stand-ins in stubs/, as the README's start command does, with the
    /// admin tool's state in a new file for each test.
    /// </summary>
    static class TestEnv
    {
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }

        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wpm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>An empty file of that name in a new folder, for the admin tool to find.</summary>
        public static string EmptyFile(string name)
        {
            string file = Path.Combine(NewTempDir(), name);
            File.WriteAllText(file, "");
            return file;
        }

        public static void Init()
        {
            string stubs = Path.Combine(Root, "stubs");
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(Path.Combine(stubs, "tools")))
            {
                Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "tools") + ":" + path);
            }
            Environment.SetEnvironmentVariable("STSADM_STATE", Path.Combine(NewTempDir(), "state.json"));
            Stsadm.StsadmPath = Path.Combine(stubs, "programfiles/Common Files/Microsoft Shared/web server extensions/12/BIN/stsadm.exe");
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
        }

        /// <summary>Runs one of the window's event handlers, as a click does.</summary>
        public static void Click(object owner, string handler, EventArgs e = null)
        {
            owner.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, new object[] { owner, e ?? EventArgs.Empty });
        }

        /// <summary>
        /// Shows the window, so Load runs, then points its WebParts folder and log at dir. Waits
        /// until Load's listing of the installed packs has filled the Uninstall list.
        /// </summary>
        public static WPManageForm OpenForm(string dir)
        {
            WPManageForm form = new WPManageForm();
            form.Show();
            SetField(form, "cabPath", dir);
            SetField(form, "logFileName", Path.Combine(dir, "manage.log"));
            WaitForItems(Field<CheckedListBox>(form, "checkedListBoxWP"), 1);
            return form;
        }

        /// <summary>Lets the window's thread run until the list holds count entries, or 5 s pass.</summary>
        public static void WaitForItems(CheckedListBox list, int count)
        {
            for (int i = 0; i < 100 && list.Items.Count < count; i++)
            {
                Thread.Sleep(50);
                Application.DoEvents();
            }
        }

        /// <summary>Whether work, run on a thread of its own, ends within 10 s.</summary>
        public static bool EndsInTime(ThreadStart work)
        {
            Thread thread = new Thread(work) { IsBackground = true };
            thread.Start();
            return thread.Join(10000);
        }

        /// <summary>Compiles Data/Parts.cs, the sample web part assembly, into dir.</summary>
        public static string BuildParts(string dir)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Web.dll", Path.Combine(baseDir, "Microsoft.SharePoint.dll") }, Path.Combine(dir, "Parts.dll"));
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(options, Path.Combine(baseDir, "Data", "Parts.cs"));
            Assert.Empty(results.Errors);
            return results.PathToAssembly;
        }
    }
}
