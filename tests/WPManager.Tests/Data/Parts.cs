// A web part assembly to open: one SharePoint-style part, one ASP.NET-style part, an abstract
// part and a plain class. The README tells how to compile it. A signed build can't reference the
// unsigned SharePoint stand-in, so it defines SIGNED and leaves the SharePoint-style part out.
namespace Sample.Parts
{
#if !SIGNED
    public class Clock : Microsoft.SharePoint.WebPartPages.WebPart
    {
    }
#endif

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
