// Stand-in for SharePoint's web part zone (the host is not available here, and Mono's System.Web has no
// WebPartZone, WebPartManager or EditorZone): it holds the web parts of its ZoneTemplate, applies the
// request's query string to their settings as SharePoint's tool pane would, connects providers to their
// consumers, and renders each part in a plain chrome, followed by its editor parts in the tool pane view.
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

		// as SharePoint's web part manager does, but by parameter type, since Mono has no ConnectionConsumerAttribute:
		// each part is handed to the public methods of the other parts whose one parameter is an interface that it implements
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			foreach (Control provider in Controls)
				foreach (Control consumer in Controls)
					if (provider != consumer && consumer is WebPart)
						foreach (MethodInfo method in consumer.GetType().GetMethods())
						{
							ParameterInfo[] parameters = method.GetParameters();
							if (parameters.Length == 1 && parameters[0].ParameterType.IsInterface && parameters[0].ParameterType.IsInstanceOfType(provider))
								method.Invoke(consumer, new object[] { provider });
						}
		}

		// ToolPaneView=2 is SharePoint's switch for the tool pane. Mono's WebPart has no CreateEditorParts() to call,
		// so the part's own is found by name; and its EditorPart.OnPreRender throws outside an EditorZone, so the
		// editor parts are only rendered, never added to the page
		protected override void Render(HtmlTextWriter writer)
		{
			foreach (Control control in Controls)
				if (control is WebPart)
				{
					RenderPart(writer, (Part) control);
					MethodInfo createEditorParts = control.GetType().GetMethod("CreateEditorParts", Type.EmptyTypes);
					if (Page.Request.QueryString["ToolPaneView"] == "2" && createEditorParts != null)
						foreach (EditorPart editor in (EditorPartCollection) createEditorParts.Invoke(control, null)) RenderPart(writer, editor);
				}
		}

		// the title when the chrome shows one, then the part's contents in a div with its class
		void RenderPart(HtmlTextWriter writer, Part part)
		{
			if (!string.IsNullOrEmpty(part.Title) && part.ChromeType != PartChromeType.None && part.ChromeType != PartChromeType.BorderOnly)
				writer.Write("<h3 class=ms-webpart-titleText>" + HttpUtility.HtmlEncode(part.Title) + "</h3>");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, part.CssClass);
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			renderContents.Invoke(part, new object[] { writer });
			writer.RenderEndTag();
		}
	}
}
