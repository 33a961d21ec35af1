/*
 * Writes the files that make up a web part package into the current directory. These are a .dwp or
 * .webpart definition per part, a manifest listing the assembly, its safe-control namespaces,
 * resources and definition files, and a makecab directive file from which the .cab is built.
 * GenerateCab lists the dll, Manifest.xml, each part's FileName and each resource by bare name.
 * Those files must already be in the current directory, so the definition and manifest writers run
 * before it.
 */
#region

using System.Collections;
using System.IO;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;

#endregion

namespace WPManager
{
    public class GenerateFile
    {
        public static void GenerateDwp(DWPControl dwp)
        {
            StringBuilder sb = new StringBuilder(
                @"<?xml version=""1.0""?><WebPart xmlns=""http://schemas.microsoft.com/WebPart/v2"">" +
                @"<Title>[Title]</Title><Description>[Description]</Description>" +
                @"<Assembly>[Assembly]</Assembly><TypeName>[TypeName]</TypeName></WebPart>");
            // Only title and description are XML-escaped; the assembly and type names go in
            // unchanged. LoadXml below throws if the assembled text is not well-formed XML.
            sb.Replace("[Title]", SecurityElement.Escape(dwp.WebPartTitle));
            sb.Replace("[Description]", SecurityElement.Escape(dwp.WebPartDescription));
            sb.Replace("[Assembly]", dwp.FullAsmName);
            sb.Replace("[TypeName]", dwp.FullName);

            XmlDocument document = new XmlDocument();
            document.LoadXml(sb.ToString());
            // The file is named FullName plus .dwp, which matches DWPControl.FileName for a
            // SharePoint part.
            XmlTextWriter writer = new XmlTextWriter(dwp.FullName + ".dwp", Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            document.WriteContentTo(writer);
            writer.Flush();
            writer.Close();
        }

        public static void GenerateWebpart(DWPControl dwp)
        {
            StringBuilder sb = new StringBuilder(
                @"<webParts><webPart xmlns=""http://schemas.microsoft.com/WebPart/v3"">" +
                @"<metaData><type name=""[Assembly]"" />" +
                @"<importErrorMessage>[msg]</importErrorMessage></metaData><data>" +
                @"<properties><property name=""Title"" type=""string"">[Title]</property>" +
                @"<property name=""Description"" type=""string"">[Description]</property>" +
                @"</properties></data></webPart></webParts>");
            sb.Replace("[Title]", SecurityElement.Escape(dwp.WebPartTitle));
            sb.Replace("[Description]", SecurityElement.Escape(dwp.WebPartDescription));
            // The type attribute takes the assembly-qualified form: type name, a comma, then the
            // assembly name. ExtractTitleDescFromWebPart splits this back at the first comma.
            sb.Replace("[Assembly]", dwp.FullName + ", " + dwp.FullAsmName);
            // The whole message, title included, is escaped once, so a title A&B gives Cannot
            // import A&amp;B Web Part.
            sb.Replace("[msg]", SecurityElement.Escape("Cannot import " + dwp.WebPartTitle + " Web Part."));

            XmlDocument document = new XmlDocument();
            document.LoadXml(sb.ToString());
            XmlTextWriter writer = new XmlTextWriter(dwp.FullName + ".webpart", Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            document.WriteContentTo(writer);
            writer.Flush();
            writer.Close();
        }

        public static void GenerateManifest(string fullAsmName, string filename, ArrayList namespaces,
                                            ListBox listBoxResource, TabControl.TabPageCollection dwps)
        {
            XmlTextWriter writer = new XmlTextWriter("manifest.xml", Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            // Elements are written in the v2 manifest namespace, the same one ExtractFromCab
            // queries when reading a package back.
            writer.WriteStartElement("WebPartManifest", "http://schemas.microsoft.com/WebPart/v2/Manifest");
            writer.WriteStartElement("Assemblies");
            writer.WriteStartElement("Assembly");
            writer.WriteAttributeString("FileName", filename + ".dll");
            writer.WriteStartElement("SafeControls");
            // Each entry of namespaces, duplicates included, becomes one SafeControl with TypeName
            // * tied to the full assembly name. Entries must be strings, or the loop's cast
            // throws.
            foreach (string aNamespace in namespaces)
            {
                writer.WriteStartElement("SafeControl");
                writer.WriteAttributeString("Assembly", fullAsmName);
                writer.WriteAttributeString("Namespace", aNamespace);
                writer.WriteAttributeString("TypeName", "*");
                writer.WriteAttributeString("Safe", "True");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // ClassResources is written only when at least one resource is listed, so an empty
            // list leaves no empty element.
            if (listBoxResource.Items.Count > 0)
            {
                writer.WriteStartElement("ClassResources");
                for (int i = 0; i < listBoxResource.Items.Count; i++)
                {
                    writer.WriteStartElement("ClassResource");
                    writer.WriteAttributeString("FileName", listBoxResource.Items[i].ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            // These two calls close Assembly and then Assemblies, so DwpFiles becomes a sibling of
            // Assemblies under the root.
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("DwpFiles");
            foreach (DWPControl dwp in dwps)
            {
                writer.WriteStartElement("DwpFile");
                writer.WriteAttributeString("FileName", dwp.FileName);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Close();
        }

        public static void GenerateCab(string filename, TabControl.TabPageCollection dwps, ListBox listBoxResource)
        {
            int resCount = listBoxResource.Items.Count;
            string cabName = filename + ".cab";
            StreamWriter writer = File.CreateText("info.ddf");
            // The directive lines set the cabinet name and write the cabinet to the current
            // directory. The lines after them name the files to pack, relative to the current
            // directory.
            writer.WriteLine(".Set CabinetNameTemplate=" + cabName);
            writer.WriteLine(".Set DiskDirectoryTemplate=CDROM");
            writer.WriteLine(".Set CompressionType=MSZIP");
            writer.WriteLine(".Set UniqueFiles=\"OFF\"");
            writer.WriteLine(".Set Cabinet=on");
            writer.WriteLine(".Set DiskDirectory1=.");
            writer.WriteLine(filename + ".dll");
            writer.WriteLine("Manifest.xml");
            foreach (DWPControl dwp in dwps)
            {
                writer.WriteLine(dwp.FileName);
            }
            for (int i = 0; i < resCount; i++)
            {
                writer.WriteLine(listBoxResource.Items[i].ToString());
            }
            writer.WriteLine();
            writer.Flush();
            writer.Close();
            string output;
            Utility.MakeCab("info.ddf", out output);
        }
    }
}
