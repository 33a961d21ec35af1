/*
 * Writes the files that make up a web part cabinet into the current directory: one descriptor for
 * each web part, a manifest, and a makecab directive file that makecab then turns into the
 * cabinet. Descriptor names come from DWPControl.FileName, and the manifest and the directive file
 * list them by that same name. The descriptors and the manifest must therefore exist before
 * GenerateCab runs. The directive file names Manifest.xml while the writer creates manifest.xml;
 * the two match on the case-insensitive Windows file system.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.IO;
using System.Security;

namespace WPManager
{
    public class GenerateFile
    {
        /// <summary>
        /// Fills a v2 .dwp template. The title and description are user text, so
        /// SecurityElement.Escape turns characters such as &amp; and &lt; into entities: A &amp; B
        /// becomes A &amp;amp; B. The assembly and type names go in unchanged. LoadXml parses the
        /// result, so text that does not form XML throws before any file is written.
        /// </summary>
        public static void GenerateDwp(DWPControl dwp)
        {
            StringBuilder dwptemp = new  StringBuilder("<?xml version=\"1.0\"?><WebPart xmlns=\"http://schemas.microsoft.com/WebPart/v2\"><Title>[Title]</Title><Description>[Description]</Description><Assembly>[Assembly]</Assembly><TypeName>[TypeName]</TypeName></WebPart>");
            
            dwptemp.Replace("[Title]", SecurityElement.Escape(dwp.WebPartTitle));
            dwptemp.Replace("[Description]", SecurityElement.Escape(dwp.WebPartDescription));
            dwptemp.Replace("[Assembly]", dwp.FullAsmName);
            dwptemp.Replace("[TypeName]", dwp.FullName);

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(dwptemp.ToString());

            // The file is named FullName.dwp, the same name DWPControl.FileName returns for a
            // SharePoint-style part.
            XmlTextWriter xtw = new XmlTextWriter(dwp.FullName + ".dwp", Encoding.UTF8);
            xtw.Formatting = Formatting.Indented;
            xmldoc.WriteContentTo(xtw);
            xtw.Flush();
            xtw.Close();
        }

        public static void GenerateWebpart(DWPControl dwp)
        {
            StringBuilder dwptemp = new StringBuilder("<webParts><webPart xmlns=\"http://schemas.microsoft.com/WebPart/v3\"><metaData><type name=\"[Assembly]\" /><importErrorMessage>[msg]</importErrorMessage></metaData><data><properties><property name=\"Title\" type=\"string\">[Title]</property><property name=\"Description\" type=\"string\">[Description]</property></properties></data></webPart></webParts>");

            dwptemp.Replace("[Title]", SecurityElement.Escape(dwp.WebPartTitle));
            dwptemp.Replace("[Description]", SecurityElement.Escape(dwp.WebPartDescription));
            // The type attribute holds Type, Assembly, which is the form ExtractFile splits at its
            // first comma when it reads a .webpart back.
            dwptemp.Replace("[Assembly]", dwp.FullName + ", " + dwp.FullAsmName);
            dwptemp.Replace("[msg]", SecurityElement.Escape("Cannot import " + dwp.WebPartTitle + " Web Part."));

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(dwptemp.ToString());

            XmlTextWriter xtw = new XmlTextWriter(dwp.FullName + ".webpart", Encoding.UTF8);
            xtw.Formatting = Formatting.Indented;
            xmldoc.WriteContentTo(xtw);
            xtw.Flush();
            xtw.Close();
        }

        public static void GenerateManifest(string fullAsmName, string filename, ArrayList namespaces, ListBox listBoxResource, TabControl.TabPageCollection dwps)
        {
            XmlTextWriter xw
                = new XmlTextWriter("manifest.xml", Encoding.UTF8);
            xw.Formatting = Formatting.Indented;
            xw.WriteStartDocument();
            xw.WriteStartElement("WebPartManifest", "http://schemas.microsoft.com/WebPart/v2/Manifest");
            xw.WriteStartElement("Assemblies");
            xw.WriteStartElement("Assembly");
            xw.WriteAttributeString("FileName", filename + ".dll");
            xw.WriteStartElement("SafeControls");

            // Each namespace gets one SafeControl with TypeName *, which marks every type in that
            // namespace.
            foreach (string name in namespaces)
            {
                xw.WriteStartElement("SafeControl");
                xw.WriteAttributeString("Assembly", fullAsmName);
                xw.WriteAttributeString("Namespace", name);
                xw.WriteAttributeString("TypeName", "*");
                xw.WriteAttributeString("Safe", "True");
                xw.WriteEndElement();
            }
            xw.WriteEndElement();	//End of SafeControls

			// ClassResources is written only when at least one resource is listed. Each item's
			// ToString gives the file name, which for a Resource is its name field.
			if (listBoxResource.Items.Count > 0)
			{
				xw.WriteStartElement("ClassResources");
				for (int i = 0 ; i < listBoxResource.Items.Count ; i ++)
				{
					xw.WriteStartElement("ClassResource");
					xw.WriteAttributeString("FileName", listBoxResource.Items[i].ToString());
					xw.WriteEndElement();
				}
				xw.WriteEndElement();	//End of ClassResources
			}

			xw.WriteEndElement();	//End of Assembly
			xw.WriteEndElement();	//End of Assemblies

			xw.WriteStartElement("DwpFiles");
			foreach (DWPControl dwp in dwps)
			{
                xw.WriteStartElement("DwpFile");
                xw.WriteAttributeString("FileName", dwp.FileName);
                xw.WriteEndElement();
			}
			xw.WriteEndElement();	//End of DwpFiles
			xw.WriteEndElement();	//End of WebPartManifest

			xw.Close(); 
        }


        public static void GenerateCab(string filename, TabControl.TabPageCollection dwps, ListBox listBoxResource)
		{
			int count = listBoxResource.Items.Count;
			string newfilename = filename + ".cab";
			// The directives come first, then one source file per line: the assembly, the
			// manifest, each descriptor and each resource.
			StreamWriter sw = File.CreateText("info.ddf");
			sw.WriteLine(".Set CabinetNameTemplate=" + newfilename);
			sw.WriteLine(".Set DiskDirectoryTemplate=CDROM");
			sw.WriteLine(".Set CompressionType=MSZIP");
			sw.WriteLine(".Set UniqueFiles=\"OFF\"");
			sw.WriteLine(".Set Cabinet=on");			
			// A DiskDirectory1 of . puts the cabinet in the current directory.
			sw.WriteLine(".Set DiskDirectory1=.");
			sw.WriteLine(filename + ".dll");
			sw.WriteLine("Manifest.xml");

            foreach (DWPControl dwp in dwps)
            {
                sw.WriteLine(dwp.FileName);
            }
			for (int i = 0 ; i < count ; i++)
			{
				sw.WriteLine(listBoxResource.Items[i].ToString());
			}			
			sw.WriteLine();
			sw.Flush();
			sw.Close();

            string output;
            Utility.MakeCab("info.ddf", out output);
		}
    }
}
