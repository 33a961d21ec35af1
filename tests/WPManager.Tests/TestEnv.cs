using System;
using System.IO;
using System.Reflection;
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
    }
}
