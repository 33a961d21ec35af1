/*
 * Round-trips packages through the generators and the extractor. The first test uses GenerateFile
 * to write a .dwp, a .webpart, a manifest and a cabinet from hand-made pages. It then rebuilds the
 * cabinet with Utility.MakeCab and reads it back with ExtractFile.ExtractFromCab. The second test
 * packs a solution with the gcab command and reads it with ExtractFromSolution. Pages flattens
 * each read page to one string, so a whole result compares in one assertion.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace WPManager.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// Casts every tab page to DWPControl and joins text, title, description and style with
        /// '|', for example Ns.Clock|Clock &amp; &lt;co&gt;|About Clock|SharePoint.
        /// </summary>
        static string[] Pages(TabControl tabs)
        {
            return tabs.TabPages.Cast<DWPControl>().Select(p => p.Text + "|" + p.WebPartTitle + "|" + p.WebPartDescription + "|" + p.WPStyle).ToArray();
        }

        [Fact]
        public void ACabinetMadeByGenerateFileReadsBackAsOneReadOnlyPagePerPart()
        {
            TestEnv.Init();
            string dir = TestEnv.NewTempDir();
            string asm = "Parts, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            XmlDocument doc = new XmlDocument();
            // These type nodes take the shape GetAssemblyInfo returns, and Style uses the reader's
            // words, SharePoint and Asp.Net.
            doc.LoadXml("<Assembly><Type Name='Clock' FullName='Ns.Clock' Namespace='Ns' Style='SharePoint'/><Type Name='Weather' FullName='Ns.Weather' Namespace='Ns' Style='Asp.Net'/></Assembly>");
            TabControl made = new TabControl();
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                DWPControl page = new DWPControl(asm, node);
                page.WebPartTitle = page.Text + " & <co>";
                page.WebPartDescription = "About " + page.Text;
                made.TabPages.Add(page);
            }
            ListBox resources = new ListBox();
            resources.Items.Add(new Resource("/nowhere/clock.png", "clock.png"));

            // The generators work in the current directory, so the assembly and the resource are
            // written there under the assembly's short name and the resource's name. The
            // generators leave info.ddf and Parts.cab there for the steps that follow.
            Directory.SetCurrentDirectory(dir);
            File.WriteAllText("Parts.dll", "assembly");
            File.WriteAllText("clock.png", "picture");
            GenerateFile.GenerateDwp((DWPControl)made.TabPages[0]);
            GenerateFile.GenerateWebpart((DWPControl)made.TabPages[1]);
            GenerateFile.GenerateManifest(asm, "Parts", new System.Collections.ArrayList { "Ns" }, resources, made.TabPages);
            GenerateFile.GenerateCab("Parts", made.TabPages, resources);
            // A directive file whose path holds a space, as under Program Files, makes the same cab.
            Directory.CreateDirectory("Web Parts");
            // The move needs the folder to exist first.
            File.Move("info.ddf", Path.Combine(dir, "Web Parts", "info.ddf"));
            // Deleting the first cabinet means the one read below can only come from MakeCab,
            // whose exit code must be 0.
            File.Delete("Parts.cab");
            string cabOutput;
            Assert.Equal(0, Utility.MakeCab(Path.Combine(dir, "Web Parts", "info.ddf"), out cabOutput));

            TabControl read = new TabControl();
            Assert.True(ExtractFile.ExtractFromCab(Path.Combine(dir, "Parts.cab"), dir, read));
            // The style comes back as the enum's name, AspDotNet, not the reader's Asp.Net, and
            // the title keeps its ampersand and brackets.
            Assert.Equal(new[] { "Ns.Clock|Clock & <co>|About Clock|SharePoint", "Ns.Weather|Weather & <co>|About Weather|AspDotNet" }, Pages(read));
            Assert.All(read.TabPages.Cast<TabPage>(), p => Assert.True(p.Controls.OfType<TextBox>().All(t => t.ReadOnly)));
            // Extracting into dir must not nest a Parts folder inside another one.
            Assert.False(Directory.Exists(Path.Combine(dir, "Parts", "Parts")));
        }

        [Fact]
        public void ASolutionShowsTheWebPartsModuleOfEachFeature()
        {
            TestEnv.Init();
            string dir = TestEnv.NewTempDir();
            string sp = "xmlns='http://schemas.microsoft.com/sharepoint/'";
            // The solution manifest names the feature with a backslash path, and the elements file
            // sits beside the feature file. Only files of the WebParts module are expected as
            // pages: Other.dwp belongs to another module and is never packed, and clock.png is not
            // a web part file.
            Directory.CreateDirectory(Path.Combine(dir, "Clock"));
            File.WriteAllText(Path.Combine(dir, "Manifest.xml"), "<Solution " + sp + "><FeatureManifests><FeatureManifest Location='Clock\\feature.xml'/></FeatureManifests></Solution>");
            File.WriteAllText(Path.Combine(dir, "Clock/feature.xml"), "<Feature " + sp + "><ElementManifests><ElementManifest Location='elements.xml'/></ElementManifests></Feature>");
            File.WriteAllText(Path.Combine(dir, "Clock/elements.xml"), "<Elements " + sp + "><Module Name='Pages'><File Url='Other.dwp'/></Module>"
                + "<Module Name='WebParts'><File Url='Clock.DWP'/><File Url='Weather.webpart'/><File Url='clock.png'/></Module></Elements>");
            File.WriteAllText(Path.Combine(dir, "Clock/Clock.DWP"), "<WebPart xmlns='http://schemas.microsoft.com/WebPart/v2'><Title> Clock </Title><Description>Time</Description><TypeName>Ns.Clock</TypeName></WebPart>");
            File.WriteAllText(Path.Combine(dir, "Clock/Weather.webpart"), "<webParts><webPart xmlns='http://schemas.microsoft.com/WebPart/v3'><metaData><type name='Ns.Weather, Parts'/></metaData>"
                + "<data><properties><property name='Title'>Weather</property><property name='Description'>Rain</property></properties></data></webPart></webParts>");
            // Packs the files with paths relative to dir, and waits for gcab to finish before the
            // solution is read.
            Process.Start(new ProcessStartInfo("gcab", "--create Parts.wsp Manifest.xml Clock/feature.xml Clock/elements.xml Clock/Clock.DWP Clock/Weather.webpart") { WorkingDirectory = dir, UseShellExecute = false }).WaitForExit();

            TabControl read = new TabControl();
            Assert.True(ExtractFile.ExtractFromSolution(Path.Combine(dir, "Parts.wsp"), dir, read));
            // The title ' Clock ' comes back trimmed, and the upper-case .DWP extension is still
            // read as a SharePoint part.
            Assert.Equal(new[] { "Ns.Clock|Clock|Time|SharePoint", "Ns.Weather|Weather|Rain|AspDotNet" }, Pages(read));

            // A solution with no feature opens, with no page; a failure would wait on its message box.
            string bare = Path.Combine(dir, "bare");
            Directory.CreateDirectory(bare);
            File.WriteAllText(Path.Combine(bare, "Manifest.xml"), "<Solution " + sp + "><Assemblies><Assembly Location='Parts.dll'/></Assemblies></Solution>");
            Process.Start(new ProcessStartInfo("gcab", "--create Bare.wsp Manifest.xml") { WorkingDirectory = bare, UseShellExecute = false }).WaitForExit();
            TabControl none = new TabControl();
            bool opened = false;
            // opened is read only after EndsInTime reports that the thread ended within 10 s,
            // because && skips it otherwise.
            Assert.True(TestEnv.EndsInTime(() => opened = ExtractFile.ExtractFromSolution(Path.Combine(bare, "Bare.wsp"), dir, none)) && opened);
            Assert.Empty(none.TabPages);
        }
    }
}
