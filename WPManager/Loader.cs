/*
 * Lists the web part types in a compiled assembly from inside a chosen application domain.
 * GetLoader creates an AssemblyLoader in that domain from the entry assembly and returns a proxy,
 * because the class derives from MarshalByRefObject. The assembly is therefore loaded in that
 * domain instead of the caller's. The result crosses back as an XML string rather than as Type
 * objects.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security.Policy;
using System.Xml;


namespace WPManager
{
    public class Loader : MarshalByRefObject
    {
        public static AssemblyLoader GetLoader(AppDomain domain)
        {
            return (AssemblyLoader)domain.CreateInstanceAndUnwrap(Assembly.GetEntryAssembly().GetName().Name,
                                         typeof(AssemblyLoader).FullName);
        }
    }

    public class AssemblyLoader : Loader
    {
        public string GetAssemblyInfo(string path)
        {
            Assembly a = Assembly.LoadFrom(path);

            StringBuilder sb = new StringBuilder();
            XmlTextWriter xw = new XmlTextWriter(new StringWriter(sb));
            xw.Formatting = Formatting.Indented;

            string strSharePointVersion = "Microsoft.SharePoint, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c";
            string strSystemWebVersion = "System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
            // Both base types are loaded by their full strong name, so those exact versions must
            // be installed.
            Type shareptype = Assembly.Load(strSharePointVersion).GetType("Microsoft.SharePoint.WebPartPages.WebPart");
            Type sysWebType = Assembly.Load(strSystemWebVersion).GetType("System.Web.UI.WebControls.WebParts.WebPart");

            Type[] types = a.GetTypes();

            xw.WriteStartElement("Assembly");
            xw.WriteAttributeString("FullName", a.FullName);
            foreach (Type t in types)
            {
                // A type can match both tests, so the SharePoint test below runs first and wins.
                // IsPublic is false for nested types, so only public, top-level, non-abstract
                // classes are listed.
                if (t.IsSubclassOf(shareptype) || t.IsSubclassOf(sysWebType))
                {
                    if (t.IsPublic && !t.IsAbstract)
                    {
                        xw.WriteStartElement("Type");
                        xw.WriteAttributeString("Name", t.Name);
                        xw.WriteAttributeString("FullName", t.FullName);
                        xw.WriteAttributeString("Namespace", t.Namespace);
                        if (t.IsSubclassOf(shareptype))
                        {
                            xw.WriteAttributeString("Style", "SharePoint");
                        }
                        else
                        {
                            xw.WriteAttributeString("Style", "Asp.Net");
                        }
                        xw.WriteEndElement();
                    }
                }

            }
            // Example output: an Assembly element with a FullName attribute, holding Type elements
            // such as Name Clock, FullName Ns.Clock, Namespace Ns, Style Asp.Net. DWPControl reads
            // these elements.
            xw.WriteEndElement();
            xw.Close();

            a = null;

            return sb.ToString();
        }       
    }
}
