<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebControls.LayoutsPageBase" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<script runat="server">
	// one more click for the playlist's item: List is the web part's list (its folder path left aside),
	// Site the web part's site name, when it has one
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		string siteName = Request.QueryString["Site"];
		SPWeb web = string.IsNullOrEmpty(siteName) ? Web : Site.OpenWeb(siteName);
		SPListItem item = web.Lists[Request.QueryString["List"].Split('/')[0]].GetItemById(int.Parse(Request.QueryString["item"]));
		item["Clicks"] = Convert.ToDouble(item["Clicks"]) + 1;
		item.Update();
		if (!string.IsNullOrEmpty(siteName)) web.Dispose();
		Response.Write(item["Clicks"]);
	}
</script>
