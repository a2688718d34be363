// Stand-in for SharePoint's web part zone (the host is not available here, and Mono's System.Web has no
// WebPartZone or WebPartManager): it holds the web parts of its ZoneTemplate, applies the request's query
// string to their settings as SharePoint's tool pane would, and renders each in a plain chrome.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
	[ParseChildren(true), PersistChildren(false)]
	public class WebPartZone : Control
	{
		// Mono's WebPart.Direction throws, so a part can't render through Panel's begin tag: the zone renders its contents
		static readonly MethodInfo renderContents = typeof(WebControl).GetMethod("RenderContents", BindingFlags.Instance | BindingFlags.NonPublic);

		[PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
		public ITemplate ZoneTemplate { get; set; }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (ZoneTemplate != null) ZoneTemplate.InstantiateIn(this);
			foreach (Control control in Controls)
				if (control is WebPart) ApplyQueryString((WebPart) control);
		}

		// the query string's values for Title, ChromeType and the browsable settings, converted to each one's type; nothing is persisted
		void ApplyQueryString(WebPart part)
		{
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(part))
			{
				string value = Page.Request.QueryString[property.Name];
				if (value != null && (property.Attributes.Contains(WebBrowsableAttribute.Yes) || property.Name == "Title" || property.Name == "ChromeType"))
					property.SetValue(part, property.Converter.ConvertFromInvariantString(value));
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			foreach (Control control in Controls)
				if (control is WebPart) RenderPart(writer, (WebPart) control);
		}

		// the title when the chrome shows one, then the part's contents in a div with its class
		void RenderPart(HtmlTextWriter writer, Part part)
		{
			if (part.ChromeType != PartChromeType.None && part.ChromeType != PartChromeType.BorderOnly)
				writer.Write("<h3 class=ms-webpart-titleText>" + HttpUtility.HtmlEncode(part.Title) + "</h3>");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, part.CssClass);
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			renderContents.Invoke(part, new object[] { writer });
			writer.RenderEndTag();
		}
	}
}
