using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WPManager.Tests
{
    public class WPManageFormTests
    {
        [Fact]
        public void StartShowsTabsAboutTextAndInstalledPacks()
        {
            TestEnv.Init();
            string cab = Path.Combine(TestEnv.NewTempDir(), "Parts.cab");
            File.WriteAllText(cab, "");
            string output, error;
            Assert.Equal(0, Stsadm.AddWebPartByCab(cab, false, true, "http://one", out output, out error));

            using (WPManageForm form = new WPManageForm())
            {
                form.Show();
                CheckedListBox list = TestEnv.Field<CheckedListBox>(form, "checkedListBoxWP");
                for (int i = 0; i < 100 && list.Items.Count == 0; i++)
                {
                    Thread.Sleep(50);
                    Application.DoEvents();
                }

                TabControl tabs = TestEnv.Field<TabControl>(form, "tabControl");
                Assert.Equal(new[] { "Install", "Uninstall", "About" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
                Assert.Empty(TestEnv.Field<TabControl>(form, "tabControlDWP").TabPages);
                Assert.Contains("Copyright", TestEnv.Field<Label>(form, "labelCopyRight").Text);
                Assert.NotNull(TestEnv.Field<PictureBox>(form, "pictureBoxLogo").Image);
                Assert.True(Directory.Exists(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "WebParts")));
                Assert.Equal(new object[] { "Parts.cab,http://one" }, list.Items.Cast<object>());
            }
        }
    }
}
