/*
 * Loads an assembly from a file and returns an XML string listing each public, non-abstract type
 * in it that derives from the SharePoint or the ASP.NET WebPart base class. The result is one
 * Assembly element holding an empty Type element per match, and DWPControl reads those attributes
 * back. The class derives from MarshalByRefObject through Loader, so it can run inside another
 * AppDomain.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace WPManager {
  public class AssemblyLoader : Loader
  {
    public string GetAssemblyInfo(string path)
    {
      Assembly asm = Assembly.LoadFrom(path);
      StringBuilder sb = new StringBuilder();
      
      XmlTextWriter writer = new XmlTextWriter(new StringWriter(sb));
      writer.Formatting = Formatting.Indented;
      
      string WpPrefix = "Microsoft.SharePoint, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c";
      string AspPrefix = "System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
      
      // Both base types come from assemblies bound by full strong name, so those assemblies must
      // be loadable in the domain that runs this method.
      Type spType = Assembly.Load(WpPrefix).GetType("Microsoft.SharePoint.WebPartPages.WebPart");
      Type aspType = Assembly.Load(AspPrefix).GetType("System.Web.UI.WebControls.WebParts.WebPart");
      Type[] types = asm.GetTypes();
      
      writer.WriteStartElement("Assembly");
      writer.WriteAttributeString("FullName", asm.FullName);
      
      foreach (Type type in types)
      {
        if ((type.IsSubclassOf(spType) || type.IsSubclassOf(aspType)) && type.IsPublic && !type.IsAbstract)
        {
          writer.WriteStartElement("Type");
          writer.WriteAttributeString("Name", type.Name);
          writer.WriteAttributeString("FullName", type.FullName);
          writer.WriteAttributeString("Namespace", type.Namespace);
          // A type that derives from both bases is tagged SharePoint, because that test comes
          // first.
          if (type.IsSubclassOf(spType))
            writer.WriteAttributeString("Style", "SharePoint");
          else
            writer.WriteAttributeString("Style", "Asp.Net");
          writer.WriteEndElement();
        }
      }
      writer.WriteEndElement();
      writer.Close();
      asm = null;

      return sb.ToString();
    }
  }
}
