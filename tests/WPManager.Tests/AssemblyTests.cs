/*
 * Checks that the assembly reader lists the right web part types of the sample assembly built by
 * TestEnv.BuildParts. It also checks that the .dwp and .webpart writers put that reader's names,
 * with a title and description, into their files. Info parses the XML text GetAssemblyInfo returns
 * into a document whose first child is the assembly, with one child per web part.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace WPManager.Tests
{
    public class AssemblyTests
    {
        static XmlDocument Info(string dll)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(new AssemblyLoader().GetAssemblyInfo(dll));
            return doc;
        }

        [Fact]
        public void OpeningAnAssemblyListsItsPublicConcreteWebParts()
        {
            XmlDocument doc = Info(TestEnv.BuildParts(TestEnv.NewTempDir()));

            // The sample is compiled without a key, so its full name ends in a null public key
            // token.
            Assert.EndsWith("PublicKeyToken=null", doc.FirstChild.Attributes["FullName"].Value);
            // Only Clock and Weather come back, because abstract PartBase and plain Helper are
            // left out. Clock's style is SharePoint since it derives through SharePoint's base
            // class, while Weather derives straight from ASP.NET's. Sorting keeps the check free
            // of listing order.
            Assert.Equal(new[] { "Sample.Parts.Clock SharePoint", "Sample.Parts.Weather Asp.Net" },
                doc.FirstChild.ChildNodes.Cast<XmlNode>().Select(n => n.Attributes["FullName"].Value + " " + n.Attributes["Style"].Value).OrderBy(s => s));
        }

        [Fact]
        public void AFileThatIsNoAssemblyThrows()
        {
            string dll = Path.Combine(TestEnv.NewTempDir(), "text.dll");
            File.WriteAllText(dll, "no assembly");
            Assert.ThrowsAny<Exception>(() => new AssemblyLoader().GetAssemblyInfo(dll));
        }

        [Fact]
        public void PagesWriteDwpAndWebpartFilesNamingTheAssemblyTypeTitleAndDescription()
        {
            string dir = TestEnv.NewTempDir();
            XmlDocument doc = Info(TestEnv.BuildParts(dir));
            string asm = doc.FirstChild.Attributes["FullName"].Value;
            // The generators write into the current directory, so the files below are read by bare
            // name.
            Directory.SetCurrentDirectory(dir);
            foreach (XmlNode node in doc.FirstChild.ChildNodes)
            {
                DWPControl page = new DWPControl(asm, node);
                // The ampersand and angle brackets test escaping: XmlDocument reads the .dwp back
                // decoded, while the .webpart's raw text must show the entities.
                page.WebPartTitle = "Tom & <Jerry>";
                page.WebPartDescription = "About " + page.Text;
                if (page.WPStyle == WebPartStyle.SharePoint)
                {
                    GenerateFile.GenerateDwp(page);
                }
                else
                {
                    GenerateFile.GenerateWebpart(page);
                }
            }

            XmlDocument dwp = new XmlDocument();
            dwp.Load("Sample.Parts.Clock.dwp");
            Assert.Equal(asm, dwp.DocumentElement["Assembly"].InnerText);
            Assert.Equal("Sample.Parts.Clock", dwp.DocumentElement["TypeName"].InnerText);
            Assert.Equal("Tom & <Jerry>", dwp.DocumentElement["Title"].InnerText);
            Assert.Equal("About Clock", dwp.DocumentElement["Description"].InnerText);

            string webpart = File.ReadAllText("Sample.Parts.Weather.webpart");
            Assert.Contains("<type name=\"Sample.Parts.Weather, " + asm + "\" />", webpart);
            Assert.Contains(">Tom &amp; &lt;Jerry&gt;</property>", webpart);
            Assert.Contains(">About Weather</property>", webpart);
        }
    }
}
