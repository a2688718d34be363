// Stand-in for SharePoint's base of its application (_layouts) pages (the host is not available here).
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
	public class LayoutsPageBase : Page
	{
		protected new SPSite Site { get { return SPContext.Current.Site; } }
		protected SPWeb Web { get { return SPContext.Current.Web; } }
	}
}
