// A web part assembly to open: one SharePoint-style part, one ASP.NET-style part, an abstract
// part and a plain class. The README tells how to compile it.
namespace Sample.Parts
{
    public class Clock : Microsoft.SharePoint.WebPartPages.WebPart
    {
    }

    public class Weather : System.Web.UI.WebControls.WebParts.WebPart
    {
    }

    public abstract class PartBase : System.Web.UI.WebControls.WebParts.WebPart
    {
    }

    public class Helper
    {
    }
}
