// Stand-in for SharePoint's sites and webs (the host is not available here): one site collection,
// the web application's root, whose webs, lists and items are read from the site's App_Data/Content.xml.
using System;
using System.IO;
using System.Web;
using System.Xml;

namespace Microsoft.SharePoint
{
	public class SPContext
	{
		public SPSite Site { get; private set; }
		public SPWeb Web { get; private set; }

		public static SPContext Current
		{
			get
			{
				SPContext context = (SPContext) HttpContext.Current.Items[typeof(SPContext)];
				if (context == null)
				{
					context = new SPContext();
					context.Site = new SPSite(HttpContext.Current.Request.Url.AbsoluteUri);
					context.Web = context.Site.OpenWeb("/");
					HttpContext.Current.Items[typeof(SPContext)] = context;
				}
				return context;
			}
		}
	}

	public class SPSite : IDisposable
	{
		string url;
		string rootUrl;
		XmlDocument content = new XmlDocument { PreserveWhitespace = true };

		public SPSite(string requestUrl)
		{
			HttpRequest request = HttpContext.Current.Request;
			url = requestUrl;
			rootUrl = request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath.TrimEnd('/');
			content.Load(HttpContext.Current.Server.MapPath("~/App_Data/Content.xml"));
		}

		// the web at the address that the site was opened with
		public SPWeb OpenWeb()
		{
			return OpenWeb(new Uri(url).AbsolutePath.Substring(HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/').Length));
		}

		// a web by its address below the site's root, "/" for the root web
		public SPWeb OpenWeb(string name)
		{
			XmlElement web = content.DocumentElement;
			string webUrl = rootUrl;
			foreach (string part in name.Split(new char[] {'/'}, StringSplitOptions.RemoveEmptyEntries))
			{
				web = SPWeb.Child(web, "Web", "Name", part);
				if (web == null) throw new FileNotFoundException("Web not found: " + name);
				webUrl += "/" + part;
			}
			return new SPWeb(web, webUrl);
		}

		public void Dispose()
		{
		}
	}

	public class SPWeb : IDisposable
	{
		internal XmlElement Element;

		internal SPWeb(XmlElement element, string url)
		{
			Element = element;
			Url = url;
			Lists = new SPListCollection(this);
			RegionalSettings = new SPRegionalSettings();
		}

		public string Url { get; private set; }
		public SPListCollection Lists { get; private set; }
		public SPRegionalSettings RegionalSettings { get; private set; }

		public uint Language
		{
			get { return uint.Parse(Element.GetAttribute("Language")); }
		}

		// a folder by its address in the web: the list's address, then the folder names
		public SPFolder GetFolder(string folderUrl)
		{
			string path = folderUrl.Trim('/');
			foreach (SPList list in Lists)
			{
				if (path.StartsWith(list.Url + "/", StringComparison.OrdinalIgnoreCase))
				{
					XmlElement folder = list.Element;
					foreach (string part in path.Substring(list.Url.Length + 1).Split('/'))
					{
						folder = Child(folder, "Folder", "Name", part);
						if (folder == null) break;
					}
					if (folder != null) return new SPFolder(folder);
				}
			}
			throw new FileNotFoundException("Folder not found: " + folderUrl);
		}

		internal static XmlElement Child(XmlElement parent, string tag, string attribute, string value)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				XmlElement e = node as XmlElement;
				if (e != null && e.Name == tag && string.Equals(e.GetAttribute(attribute), value, StringComparison.OrdinalIgnoreCase)) return e;
			}
			return null;
		}

		public void Dispose()
		{
		}
	}

	public class SPRegionalSettings
	{
		public SPTimeZone TimeZone = new SPTimeZone();
	}

	// the server's own time zone
	public class SPTimeZone
	{
		public DateTime UTCToLocalTime(DateTime date)
		{
			return TimeZoneInfo.ConvertTimeFromUtc(date, TimeZoneInfo.Local);
		}
	}
}
