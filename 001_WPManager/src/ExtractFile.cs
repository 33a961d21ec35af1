/*
 * Reads an existing web part package or solution into tabs. The file is unpacked into a folder
 * under a temporary path, its manifest is parsed, and each .dwp or .webpart file it names becomes
 * a read-only DWPControl tab. Both entry points set the process's current directory to the
 * unpacked folder so that relative names in the manifest resolve. Afterwards they restore it to
 * the temporary path and delete the folder. Any parse failure shows a message, clears every tab
 * and returns false; success returns true.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace WPManager {
  public class ExtractFile
  {
    #region Extract

    public static bool ExtractFromCab(string cabfile, string tmpPath, TabControl tabCtrl)
    {
      string name = Path.GetFileNameWithoutExtension(cabfile);
      Utility.ExtractCab(cabfile, tmpPath + @"\" + name);
      // ExtractCab does not report failure, so a missing folder is the only sign that unpacking
      // failed. No tab has been added yet, so no cleanup is needed.
      if (Directory.Exists(tmpPath + @"\" + name))
        Directory.SetCurrentDirectory(tmpPath + @"\" + name);
      else
      {
        MessageBox.Show("不是合法的cab文件。");
        return false;
      }
      try
      {
        XmlDocument document = new XmlDocument();
        document.Load("Manifest.xml");
        XmlNamespaceManager nqm = new XmlNamespaceManager(document.NameTable);
        nqm.AddNamespace("tmp", "http://schemas.microsoft.com/WebPart/v2/Manifest");
        XmlNode dwps = document.DocumentElement.SelectSingleNode("/tmp:WebPartManifest/tmp:DwpFiles", nqm);
        // A manifest without a DwpFiles node gives null here, which throws and ends in the catch
        // below as an invalid file.
        foreach (XmlNode dwp in dwps.ChildNodes)
        {
          string filename = dwp.Attributes["FileName"].Value;
          ExtractDWPFiles(filename, tabCtrl);
        }
      }
      catch
      {
        MessageBox.Show("不是合法的web部件文件。");
        tabCtrl.TabPages.Clear();
        // The current directory is moved back first, so the relative folder name resolves against
        // tmpPath and the folder being deleted is not the current one.
        Directory.SetCurrentDirectory(tmpPath);
        Directory.Delete(name, true);
        return false;
      }
      Directory.SetCurrentDirectory(tmpPath);
      Directory.Delete(name, true);
      return true;
    }

    private static void ExtractDWPFiles(string file, TabControl tabCtrl)
    {
      string title, desc, typename;
      WebPartStyle style = WebPartStyle.SharePoint;
      // The extension, compared case-insensitively, picks the parser. Any other extension throws,
      // and the callers' catch reports that as an invalid file.
      if (file.ToLower().EndsWith(".webpart"))
        style = WebPartStyle.AspDotNet;
      else if (file.ToLower().EndsWith(".dwp"))
        style = WebPartStyle.SharePoint;
      else
        throw new Exception();

      if (style == WebPartStyle.SharePoint)
        ExtractTitleDescFromDWP(file, out typename, out title, out desc);
      else
        ExtractTitleDescFromWebPart(file, out typename, out title, out desc);

      tabCtrl.TabPages.Add(new DWPControl(typename, title, desc, style));
    }

    public static bool ExtractFromSolution(string cabfile, string tmpPath, TabControl tabCtrl)
    {
      string name = Path.GetFileNameWithoutExtension(cabfile);
      Utility.ExtractCab(cabfile, tmpPath + @"\" + name);
      if (Directory.Exists(tmpPath + @"\" + name))
        Directory.SetCurrentDirectory(tmpPath + @"\" + name);
      else
      {
        MessageBox.Show("不是合法的solution文件。");
        return false;
      }
      try
      {
        XmlDocument document = new XmlDocument();
        document.Load("Manifest.xml");
        XmlNamespaceManager nqm = new XmlNamespaceManager(document.NameTable);
        // Both the pack-manifest query and the feature query below use this solution namespace.
        nqm.AddNamespace("tmp", "http://schemas.microsoft.com/sharepoint/");
        // WP可能在solution的WebPartManifest中
        XmlNode dwps = document.DocumentElement.SelectSingleNode("/tmp:WebPartManifest/tmp:DwpFiles", nqm);
        if (dwps != null)
        {
          foreach (XmlNode dwp in dwps.ChildNodes)
          {
            string filename = dwp.Attributes["FileName"].Value;
            ExtractDWPFiles(filename, tabCtrl);
          }
        }
        // 或者在solution的feature里
        // 存在多个feature,找每一个feature下的DWP，判断标识是否WebParts
        XmlNode features = document.DocumentElement.SelectSingleNode("/tmp:Solution/tmp:FeatureManifests", nqm);
        if (features != null)
        {
          foreach (XmlNode feature in features.ChildNodes)
          {
            string featurefile = feature.Attributes["Location"].Value;
            string path = Path.GetDirectoryName(featurefile);
            XmlDocument fdocument = new XmlDocument();
            fdocument.Load(featurefile);
            XmlNamespaceManager nqm2 = new XmlNamespaceManager(fdocument.NameTable);
            nqm2.AddNamespace("tmp", "http://schemas.microsoft.com/sharepoint/");
            // Only the first ElementManifest of a feature is read.
            XmlNode location = fdocument.DocumentElement.SelectSingleNode("/tmp:Feature/tmp:ElementManifests/tmp:ElementManifest", nqm2);
            featurefile = location.Attributes["Location"].Value;
            XmlDocument efdocument = new XmlDocument();
            efdocument.Load(path + @"\" + featurefile);
            // webpart 为Elements.xml中一个Module标识
            foreach (XmlNode node in efdocument.DocumentElement.ChildNodes)
            {
              // Only a Module named WebParts is searched, and only its File children whose Url
              // ends in .dwp or .webpart are parsed. For example, Url MyPart.webpart in feature
              // folder F is read from F\MyPart.webpart.
              if ((node.Name == "Module") && (node.Attributes["Name"] != null) && (node.Attributes["Name"].Value == "WebParts"))
              {
                foreach (XmlNode file in node.ChildNodes)
                {
                  if ((file.Name == "File") && (file.Attributes["Url"] != null))
                  {
                    string dwpfile = file.Attributes["Url"].Value;
                    if (dwpfile.ToLower().EndsWith(".dwp") || dwpfile.ToLower().EndsWith(".webpart"))
                      ExtractDWPFiles(path + @"\" + dwpfile, tabCtrl);
                  }
                }
              }
            }
          }
        }
      }
      catch
      {
        MessageBox.Show("不是合法的web部件文件。");
        tabCtrl.TabPages.Clear();
        Directory.SetCurrentDirectory(tmpPath);
        Directory.Delete(name, true);
        return false;
      }
      Directory.SetCurrentDirectory(tmpPath);
      Directory.Delete(name, true);
      return true;
    }

    private static void ExtractTitleDescFromWebPart(string filename, out string typename, out string title, out string description)
    {
      XmlDocument document = new XmlDocument();
      document.Load(filename);
      XmlNamespaceManager nqm = new XmlNamespaceManager(document.NameTable);
      nqm.AddNamespace("tmp", "http://schemas.microsoft.com/WebPart/v3");
      // The webParts root is matched with no namespace, while the webPart element and everything
      // below it are matched in the v3 namespace.
      XmlNode properties = document.DocumentElement.SelectSingleNode("/webParts/tmp:webPart/tmp:data/tmp:properties", nqm);
      title = "";
      description = "";
      typename = "";
      foreach (XmlNode pro in properties.ChildNodes)
      {
        if (pro.Attributes["name"].Value == "Title")
          title = pro.InnerText.Trim();
        else if (pro.Attributes["name"].Value == "Description")
          description = pro.InnerText.Trim();
      }
      XmlNode type = document.DocumentElement.SelectSingleNode("/webParts/tmp:webPart/tmp:metaData/tmp:type", nqm);
      typename = type.Attributes["name"].Value;
      // The type attribute is assembly-qualified, so only the text before the first comma is kept.
      // "Ns.MyPart, MyAsm, Version=..." becomes "Ns.MyPart".
      typename = typename.Split(',')[0];
    }

    private static void ExtractTitleDescFromDWP(string filename, out string typename, out string title, out string description)
    {
      XmlDocument document = new XmlDocument();
      document.Load(filename);
      title = "";
      description = "";
      typename = "";
      // Root children are matched by name alone, and a missing element leaves its value empty.
      // Unlike title and description, the type name is not trimmed.
      foreach (XmlNode pro in document.DocumentElement.ChildNodes)
      {
        if (pro.Name == "TypeName")
          typename = pro.InnerText;
        else  if (pro.Name == "Title")
          title = pro.InnerText.Trim();
        else if (pro.Name == "Description")
          description = pro.InnerText.Trim();
      }
    }
    #endregion
  }
}
