/*
 * Stand-in for SharePoint's web part base class: SharePoint is a host program, so the class holds
 * nothing and derives from ASP.NET's WebPart, as SharePoint's does.
 */
namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
    }
}
