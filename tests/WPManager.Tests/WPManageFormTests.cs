/*
 * Drives WPManageForm as its user would, by setting its private fields and running its event
 * handlers through TestEnv's reflection helpers. It then checks the window's output text, its log,
 * and what stsadm reports as installed. Each test calls TestEnv.Init first, so stsadm keeps its
 * state in a fresh file, and each opens the window on a new temporary folder for its WebParts
 * folder and log. Installed packs read back as lines of the form name,url.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace WPManager.Tests
{
    public class WPManageFormTests
    {
        /// <summary>
        /// Returns only the listing's standard output; it drops the error text and return code, and
        /// an empty listing gives an empty string.
        /// </summary>
        static string Listed()
        {
            string output, error;
            Stsadm.ListWebParts(out output, out error);
            return output;
        }

        [Fact]
        public void StartShowsTabsAboutTextAndInstalledPacks()
        {
            TestEnv.Init();
            string cab = TestEnv.EmptyFile("Parts.cab");
            string output, error;
            // One pack is registered before the window opens, so Load's listing has an entry to
            // show.
            Assert.Equal(0, Stsadm.AddWebPartByCab(cab, false, true, "http://one", out output, out error));
            // The listing thread must leave the window's controls to the window's own thread.
            Control.CheckForIllegalCrossThreadCalls = true;

            // The cross-thread check is a static flag, so it stays on for every later test in the
            // run.
            using (WPManageForm form = TestEnv.OpenForm(TestEnv.NewTempDir()))
            {
                TabControl tabs = TestEnv.Field<TabControl>(form, "tabControl");
                Assert.Equal(new[] { "Install", "Uninstall", "About" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
                Assert.Empty(TestEnv.Field<TabControl>(form, "tabControlDWP").TabPages);
                Assert.Contains("Copyright", TestEnv.Field<Label>(form, "labelCopyRight").Text);
                Assert.NotNull(TestEnv.Field<PictureBox>(form, "pictureBoxLogo").Image);
                Assert.True(Directory.Exists(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "WebParts")));
                // Load lists the installed pack as its cabinet name and site joined by a comma.
                Assert.Equal(new object[] { "Parts.cab,http://one" }, TestEnv.Field<CheckedListBox>(form, "checkedListBoxWP").Items.Cast<object>());

                // Refresh, with the list on screen, fills it on the window's thread.
                tabs.SelectedIndex = 1;
                // Index 1 above is the Uninstall tab. A second pack is registered before Refresh,
                // and the list is waited on until it holds both entries.
                Stsadm.AddWebPartByCab(cab, false, true, "http://two", out output, out error);
                TestEnv.Click(form, "buttonRefresh_Click");
                CheckedListBox list = TestEnv.Field<CheckedListBox>(form, "checkedListBoxWP");
                TestEnv.WaitForItems(list, 2);
                Assert.Equal(new object[] { "Parts.cab,http://one", "Parts.cab,http://two" }, list.Items.Cast<object>());
            }

            // A listing with more error text than a pipe holds still comes back.
            string tool = Path.Combine(TestEnv.NewTempDir(), "stsadm");
            // The script writes 200000 bytes to standard error before its one line of output.
            // Reading standard output to its end before draining errors would leave the script
            // blocked on a full pipe. EndsInTime turns such a hang into a failure after 10 s.
            File.WriteAllText(tool, "#!/bin/sh\nyes error | head -c 200000 >&2\necho Parts.cab,http://one\n");
            // The script needs execute permission to run through its /bin/sh line.
            Process.Start("chmod", "+x " + tool).WaitForExit();
            Stsadm.StsadmPath = tool;
            string listed = null;
            Assert.True(TestEnv.EndsInTime(() => listed = Listed()));
            // The echo's line ending is not part of the result.
            Assert.Equal("Parts.cab,http://one", listed);
        }

        [Fact]
        public void InstallingAnAssemblyMakesItsCabInstallsItAndLogs()
        {
            // The window's fields are set as if the assembly had been chosen: its path, file type
            // and full name, one resource, and one page per part type.
            TestEnv.Init();
            string dir = TestEnv.NewTempDir();
            string dll = TestEnv.BuildParts(TestEnv.NewTempDir());
            string resource = Path.Combine(TestEnv.NewTempDir(), "clock.png");
            File.WriteAllText(resource, "picture");
            XmlDocument info = new XmlDocument();
            info.LoadXml(new AssemblyLoader().GetAssemblyInfo(dll));
            string asm = info.FirstChild.Attributes["FullName"].Value;

            using (WPManageForm form = TestEnv.OpenForm(dir))
            {
                TestEnv.Field<TextBox>(form, "textBoxAssembly").Text = dll;
                TestEnv.SetField(form, "fileType", FileType.Assembly);
                TestEnv.SetField(form, "fullAsmName", asm);
                TestEnv.Field<ListBox>(form, "listBoxResource").Items.Add(new Resource(resource, "clock.png"));
                foreach (XmlNode node in info.FirstChild.ChildNodes)
                {
                    TestEnv.Field<TabControl>(form, "tabControlDWP").TabPages.Add(new DWPControl(asm, node));
                }
                TestEnv.Click(form, "buttonInstall_Click");

                string text = TestEnv.Field<TextBox>(form, "textBoxOutputIns").Text;
                // With the default choices, the output ends in success with no IIS reset, and the
                // pack is installed for all web applications.
                Assert.EndsWith("Web Part Installation Succeed.", text);
                Assert.DoesNotContain("Reset IIS", text);
                Assert.Equal("Parts.cab,All Web Applications", Listed());
                // No folder named after the assembly is left in the WebParts folder, and the log
                // holds the whole output text.
                Assert.False(Directory.Exists(Path.Combine(dir, "Parts")));
                Assert.Contains(text, File.ReadAllText(Path.Combine(dir, "manage.log")));

                TabControl read = new TabControl();
                // The cabinet left in the WebParts folder reads back with both part types.
                Assert.True(ExtractFile.ExtractFromCab(Path.Combine(dir, "Parts.cab"), dir, read));
                Assert.Equal(new[] { "Sample.Parts.Clock", "Sample.Parts.Weather" }, read.TabPages.Cast<TabPage>().Select(p => p.Text).OrderBy(s => s));
            }
        }

        [Fact]
        public void InstallingACabAsItIsToOneSiteInTheGacResetsIis()
        {
            // A ready cabinet is installed as it is. Choosing the GAC and one site puts both in
            // the deploy line and adds an IIS reset before the success line.
            TestEnv.Init();
            string cab = TestEnv.EmptyFile("Ready.cab");

            using (WPManageForm form = TestEnv.OpenForm(TestEnv.NewTempDir()))
            {
                TestEnv.Field<TextBox>(form, "textBoxAssembly").Text = cab;
                TestEnv.SetField(form, "fileType", FileType.Cab);
                TestEnv.Field<TabControl>(form, "tabControlDWP").TabPages.Add(new DWPControl("Ns.Clock", "Clock", "", WebPartStyle.SharePoint));
                TestEnv.Field<RadioButton>(form, "radioButtonGAC").Checked = true;
                TestEnv.Field<RadioButton>(form, "radioButtonOneSite").Checked = true;
                TestEnv.Field<TextBox>(form, "textBoxSite").Text = "http://one";
                TestEnv.Click(form, "buttonInstall_Click");

                string text = TestEnv.Field<TextBox>(form, "textBoxOutputIns").Text;
                Assert.Contains("Deploy Ready.cab to GAC, http://one...", text);
                Assert.Contains("Reset IIS...", text);
                Assert.EndsWith("Web Part Installation Succeed.", text);
                Assert.Equal("Ready.cab,http://one", Listed());
            }
        }

        [Fact]
        public void InstallingASolutionAddsAndDeploysItAndFailsWhenAlreadyAdded()
        {
            // The first click adds and deploys the solution and resets IIS, with output lines
            // joined by CRLF. The second click finds the solution already added and ends in
            // failure without any roll back step.
            TestEnv.Init();
            string wsp = TestEnv.EmptyFile("Parts.wsp");

            using (WPManageForm form = TestEnv.OpenForm(TestEnv.NewTempDir()))
            {
                TestEnv.Field<TextBox>(form, "textBoxAssembly").Text = wsp;
                TestEnv.SetField(form, "fileType", FileType.Solution);
                TestEnv.Field<TabControl>(form, "tabControlDWP").TabPages.Add(new DWPControl("Ns.Clock", "Clock", "", WebPartStyle.AspDotNet));
                TextBox output = TestEnv.Field<TextBox>(form, "textBoxOutputIns");

                TestEnv.Click(form, "buttonInstall_Click");
                Assert.Contains("Install Solution...Added solution Parts.wsp.", output.Text);
                Assert.Contains("Deploy Solution...Deployed solution Parts.wsp.", output.Text);
                Assert.EndsWith("Reset IIS...\r\nWeb Part Installation Succeed.", output.Text);

                TestEnv.Click(form, "buttonInstall_Click");
                Assert.Contains("already been added", output.Text);
                Assert.DoesNotContain("Roll back", output.Text);
                Assert.EndsWith("Installation Failed.", output.Text);
            }
        }

        [Fact]
        public void UninstallRemovesTheCheckedPacksAndTellsWhenOneFailed()
        {
            // Two installs of one cabinet at different sites give two entries in the Uninstall
            // list.
            TestEnv.Init();
            string cab = TestEnv.EmptyFile("Parts.cab");
            string output, error;
            Stsadm.AddWebPartByCab(cab, false, true, "http://one", out output, out error);
            Stsadm.AddWebPartByCab(cab, false, true, "http://two", out output, out error);
            string dir = TestEnv.NewTempDir();

            using (WPManageForm form = TestEnv.OpenForm(dir))
            {
                CheckedListBox list = TestEnv.Field<CheckedListBox>(form, "checkedListBoxWP");
                Assert.Equal(2, list.Items.Count);
                // Select all checks both entries, and unselect all then clears them.
                TestEnv.Click(form, "buttonSelAll_Click");
                Assert.Equal(2, list.CheckedItems.Count);
                TestEnv.Click(form, "buttonUnSelAll_Click");
                Assert.Empty(list.CheckedItems);

                list.SetItemChecked(0, true);
                list.SetItemChecked(1, true);
                // The second pack is removed behind the window's back, so its uninstall fails
                // while the first still succeeds.
                Stsadm.DeleteWebPart("Parts.cab,http://two", out output, out error);
                TestEnv.Click(form, "buttonDel_Click");

                string text = TestEnv.Field<TextBox>(form, "textBoxOutputDel").Text;
                Assert.StartsWith("Uninstalling Parts.cab......Removed Parts.cab from http://one.", text);
                Assert.EndsWith("Uninstallation was not successful completely.", text);
                // Nothing is left installed, and the failure for the second site goes to the log.
                Assert.Equal("", Listed());
                string log = File.ReadAllText(Path.Combine(dir, "manage.log"));
                Assert.Contains("No web part pack Parts.cab is installed at http://two.", log);
            }
        }

        [Fact]
        public void RemoveTakesOutTheSelectedResources()
        {
            // Entries 1 and 2, b.png and c.png, are selected. Removing them leaves a.png and
            // d.png, which shows each entry's text is the resource's name.
            TestEnv.Init();
            using (WPManageForm form = TestEnv.OpenForm(TestEnv.NewTempDir()))
            {
                ListBox list = TestEnv.Field<ListBox>(form, "listBoxResource");
                foreach (string name in new[] { "a.png", "b.png", "c.png", "d.png" })
                {
                    list.Items.Add(new Resource("/src/" + name, name));
                }
                list.SetSelected(1, true);
                list.SetSelected(2, true);
                TestEnv.Click(form, "buttonDelRsc_Click");
                Assert.Equal(new[] { "a.png", "d.png" }, list.Items.Cast<object>().Select(o => o.ToString()));
            }
        }

        [Fact]
        public void AboutLinkOpensTheBrowserAndThePictureShowsMovesAndTurns()
        {
            TestEnv.Init();
            using (WPManageForm form = TestEnv.OpenForm(TestEnv.NewTempDir()))
            {
                // Index 2 is the About tab.
                TestEnv.Field<TabControl>(form, "tabControl").SelectedIndex = 2;
                LinkLabel link = TestEnv.Field<LinkLabel>(form, "linkLabelUrl");
                // The handler receives the window's first link, whose data holds the site address.
                TestEnv.Click(form, "linkLabelUrl_LinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                Assert.Equal("http://www.ZenvoRix.example", link.Links[0].LinkData);

                PictureBox picture = TestEnv.Field<PictureBox>(form, "pictureBoxEgg");
                Timer timer = TestEnv.Field<Timer>(form, "timer1");
                // Double-clicking the logo shows the hidden picture, and clicking the picture
                // starts the timer.
                TestEnv.Click(form, "pictureBoxLogo_DoubleClick");
                Assert.True(picture.Visible);
                TestEnv.Click(form, "pictureBoxEgg_Click");
                Assert.True(timer.Enabled);

                int left = picture.Left;
                // Each tick moves the picture 20 pixels to the left, so a Left of 300 becomes 280.
                TestEnv.Click(form, "timer1_Tick");
                Assert.Equal(left - 20, picture.Left);

                // A second double-click hides the picture and stops the timer.
                TestEnv.Click(form, "pictureBoxLogo_DoubleClick");
                Assert.False(picture.Visible);
                Assert.False(timer.Enabled);
            }
        }
    }
}
