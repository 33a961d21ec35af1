/*
 * Reads an existing web part cabinet or solution package back into tab pages, one for each
 * descriptor it lists. Each entry point unpacks the package with extrac32 into a folder under
 * tmpPath named after the package. It then makes that folder the current directory so the manifest
 * and descriptor files load by relative name, walks the manifest XML and adds a read-only
 * DWPControl for each .dwp or .webpart file. Any failure while parsing clears every tab page,
 * reports the package as invalid and returns false. On both paths the current directory goes back
 * to tmpPath and the unpacked folder is deleted.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace WPManager
{
    public class ExtractFile
    {
        /// <summary>
        /// Returns true only when every descriptor listed under DwpFiles of the v2 web part
        /// manifest was read. Example: for Parts.cab the files land in tmpPath\Parts, and only that
        /// folder is removed at the end.
        /// </summary>
        public static bool ExtractFromCab(string cabfile, string tmpPath, TabControl tabCtrl)
        {
            string filename = Path.GetFileNameWithoutExtension(cabfile);

            Utility.ExtractCab(cabfile, tmpPath + "\\" + filename);
            // extrac32 gives no result here, so the existence of the target folder is the only
            // sign that anything was unpacked.
            if (Directory.Exists(tmpPath + "\\" + filename))
            {
                Directory.SetCurrentDirectory(tmpPath + "\\" + filename);
            }
            else
            {
                MessageBox.Show("Invalid Cab File.");

                return false;
            }

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load("Manifest.xml");

                XmlNamespaceManager xmlns = new XmlNamespaceManager(xmldoc.NameTable);
                xmlns.AddNamespace("tmp", "http://schemas.microsoft.com/WebPart/v2/Manifest");

                // If the manifest lacks this node, node is null and the loop throws, which ends in
                // the catch below as an invalid file.
                XmlNode node = xmldoc.DocumentElement.SelectSingleNode("/tmp:WebPartManifest/tmp:DwpFiles", xmlns);

                foreach (XmlNode xn in node.ChildNodes)
                {
                    if (xn.NodeType == XmlNodeType.Element)
                    {
                        string file = xn.Attributes["FileName"].Value;
                        ExtractDWPFiles(file, tabCtrl);
                    }
                }
            }
            catch
            {
                MessageBox.Show("Invalid Web Part File.");

                // Pages added before the failure are removed, so a partly read package never stays
                // on screen.
                tabCtrl.TabPages.Clear();

                // The current directory has to leave the extracted folder first, so the relative
                // name resolves against tmpPath and Windows does not refuse to delete the
                // process's working directory.
                Directory.SetCurrentDirectory(tmpPath);
                Directory.Delete(filename, true);

                return false;
            }

            Directory.SetCurrentDirectory(tmpPath);
            Directory.Delete(filename, true);

            return true;
        }

        /// <summary>
        /// Chooses the style from the extension, ignoring case: .webpart means ASP.NET style and
        /// .dwp means SharePoint style. Any other extension throws, which the callers report as an
        /// invalid package.
        /// </summary>
        private static void ExtractDWPFiles(string file, TabControl tabCtrl)
        {
            WebPartStyle wpstyle = WebPartStyle.SharePoint;

            if (file.ToLower().EndsWith(".webpart"))
            {
                wpstyle = WebPartStyle.AspDotNet;
            }
            else if (file.ToLower().EndsWith(".dwp"))
            {
                wpstyle = WebPartStyle.SharePoint;
            }
            else
            {
                throw new Exception();
            }

            string typename;
            string title;
            string description;
            if (wpstyle == WebPartStyle.SharePoint)
            {
                ExtractTitleDescFromDWP(file, out typename, out title, out description);
            }
            else
            {
                ExtractTitleDescFromWebPart(file, out typename, out title, out description);
            }

            tabCtrl.TabPages.Add(new DWPControl(typename, title, description, wpstyle));
        }
        
        /// <summary>
        /// Reads a solution package whose Manifest.xml uses the SharePoint namespace. Its
        /// descriptors mostly come from each listed feature's element manifest rather than from a
        /// DwpFiles list.
        /// </summary>
        public static bool ExtractFromSolution(string cabfile, string tmpPath, TabControl tabCtrl)
        {
            string filename = Path.GetFileNameWithoutExtension(cabfile);

            Utility.ExtractCab(cabfile, tmpPath + "\\" + filename);
            if (Directory.Exists(tmpPath + "\\" + filename))
            {
                Directory.SetCurrentDirectory(tmpPath + "\\" + filename);
            }
            else
            {
                MessageBox.Show("Invalid Solution File.");

                return false;
            }

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load("Manifest.xml");

                XmlNamespaceManager xmlns = new XmlNamespaceManager(xmldoc.NameTable);
                xmlns.AddNamespace("tmp", "http://schemas.microsoft.com/sharepoint/");

                // The XPath names a WebPartManifest root, so it only matches when the document
                // root is that element in the SharePoint namespace. Otherwise node is null and
                // this block is skipped.
                XmlNode node = xmldoc.DocumentElement.SelectSingleNode("/tmp:WebPartManifest/tmp:DwpFiles", xmlns);

                if(node != null)
                {
                    foreach (XmlNode xn in node.ChildNodes)
                    {
                        if (xn.NodeType == XmlNodeType.Element)
                        {
                            string file = xn.Attributes["FileName"].Value;
                            ExtractDWPFiles(file, tabCtrl);
                        }
                    }
                }

                XmlNode featurenode = xmldoc.DocumentElement.SelectSingleNode("/tmp:Solution/tmp:FeatureManifests", xmlns);
                if (featurenode != null)
                {
                    foreach (XmlNode child in featurenode.ChildNodes)
                    {
                        string location = child.Attributes["Location"].Value;
                        // Feature locations are relative to the extracted folder, while element
                        // manifest and descriptor paths are relative to the feature's own directory,
                        // and only the first ElementManifest is read. Example: Location
                        // Clock\feature.xml gives path Clock, an ElementManifest elements.xml loads
                        // Clock\elements.xml, and a File Url Clock.webpart loads Clock\Clock.webpart.
                        string path = Path.GetDirectoryName(location);

                        XmlDocument featuremanifest = new XmlDocument();
                        featuremanifest.XmlResolver = null;
                        featuremanifest.Load(location);

                        XmlNamespaceManager tmp = new XmlNamespaceManager(featuremanifest.NameTable);
                        tmp.AddNamespace("tmp", "http://schemas.microsoft.com/sharepoint/");

                        XmlNode elementmanifest = featuremanifest.DocumentElement.SelectSingleNode("/tmp:Feature/tmp:ElementManifests/tmp:ElementManifest", tmp);

                        location = elementmanifest.Attributes["Location"].Value;
                    
                        XmlDocument elmx = new XmlDocument();
                        elmx.XmlResolver = null;
                        elmx.Load(path + "\\" + location);

                        foreach (XmlNode child2 in elmx.DocumentElement.ChildNodes)
                        {
                            if (child2.Name == "Module")
                            {
                                // Only the module named WebParts is searched, and only File entries
                                // whose Url ends in .dwp or .webpart, in any case, become pages.
                                if (child2.Attributes["Name"] != null && child2.Attributes["Name"].Value == "WebParts")
                                {
                                    foreach (XmlNode child3 in child2.ChildNodes)
                                    {
                                        if (child3.Name == "File" && child3.Attributes["Url"] != null)
                                        {
                                            string fileurl = child3.Attributes["Url"].Value;

                                            if (fileurl.ToLower().EndsWith(".dwp") || fileurl.ToLower().EndsWith(".webpart"))
                                            {
                                                ExtractDWPFiles(path + "\\" + fileurl, tabCtrl);
                                            }
                                        }
                                    }
                                }                        
                            }
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show("Invalid Web Part File.");

                tabCtrl.TabPages.Clear();

                Directory.SetCurrentDirectory(tmpPath);
                Directory.Delete(filename, true);

                return false;
            }

            Directory.SetCurrentDirectory(tmpPath);
            Directory.Delete(filename, true);

            return true;
        }

        private static void ExtractTitleDescFromWebPart(string filename, out string typename, out string title, out string description)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(filename);

            XmlNamespaceManager xmlns = new XmlNamespaceManager(xmldoc.NameTable);
            xmlns.AddNamespace("tmp", "http://schemas.microsoft.com/WebPart/v3");

            XmlNode node = xmldoc.DocumentElement.SelectSingleNode("/webParts/tmp:webPart/tmp:data/tmp:properties", xmlns);
            title = "";
            description = "";
            typename = "";

            foreach (XmlNode xn in node.ChildNodes)
            {
                if (xn.NodeType == XmlNodeType.Element)
                {
                    if (xn.Attributes["name"].Value == "Title")
                    {
                        title = xn.InnerText.Trim();
                    }
                    else if (xn.Attributes["name"].Value == "Description")
                    {
                        description = xn.InnerText.Trim();
                    }
                }
            }

            XmlNode typenode = xmldoc.DocumentElement.SelectSingleNode("/webParts/tmp:webPart/tmp:metaData/tmp:type", xmlns);
            typename = typenode.Attributes["name"].Value;
            typename = typename.Split(',')[0];
        }

        /// <summary>
        /// Reads a v2 .dwp file by scanning the root's direct children by element name. A missing
        /// element leaves its output empty, a repeated one keeps the last value, and the type name
        /// is not trimmed, unlike the title and description.
        /// </summary>
        private static void ExtractTitleDescFromDWP(string filename, out string typename, out string title, out string description)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(filename);

            title = "";
            description = "";
            typename = "";

            foreach (XmlNode node in xmldoc.DocumentElement.ChildNodes)
            {
                if (node.Name == "TypeName")
                {
                    typename = node.InnerText;
                }
                else if (node.Name == "Title")
                {
                    title = node.InnerText.Trim();
                }
                else if (node.Name == "Description")
                {
                    description = node.InnerText.Trim();
                }
            }
        }
    }
}
