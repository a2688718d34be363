/*
 * Renders a YouTube player in a SharePoint web part. The video, and an optional playlist, come
 * from one of several sources: a SharePoint list, a YouTube playlist or channel feed, a single
 * configured URL, or a row or field sent by a connected web part. Personalizable properties plus a
 * pipe-separated Options string set the behaviour. OnLoad and CreateChildControls read the farm
 * version, parse the options, register scripts and add a hidden input that remembers the last
 * played URL across postbacks. RenderContents builds all markup into outputHtml and a separate
 * playlist string, including per-instance setYTplayerN functions that swap the player source.
 * WriteOutput then writes everything out, with the dmp debug list only when trace is on.
 */
using System;
using System.Data;
using System.Xml.Serialization;

using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using System.Xml;
using System.Xml.Schema;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.ComponentModel;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Text.RegularExpressions;


namespace ValroLor
{
	/// <summary>
	/// Instance fields hold per-request state. The static counter and licenseInfo at the end of the
	/// class are shared by every instance in the application domain.
	/// </summary>
	public class EvbeVio : System.Web.UI.WebControls.WebParts.WebPart
	{
		public EvbeVio()
		{
		}
		
		// fields
		protected string	_SiteName		= "";
		protected string	_ListName		= "";
		protected string	_ViewName		= "";
		protected string	_MovieName		= "";
		/// <summary>
		/// A width of 0 renders the player and its container at 100%. A height of 0 switches to a
		/// responsive 16:9 container, set up in RenderContents.
		/// </summary>
		protected int		_PlayerWidth	= 320;
		protected int		_PlayerHeight	= 280;
		
		protected bool		_ShowTitle = true;
		protected bool		_ShowDescription = true;
		protected bool		_ShowLikes = false;
		protected bool		_ShowPlaylist = false;
		protected string	_PlaylistTemplate = "";
		/// <summary>
		/// Caps the number of playlist entries. In SharePoint list mode the cap is skipped when a
		/// random entry is requested, so the loop can reach any index.
		/// </summary>
		protected int		_NbrVideos = 5;
		protected bool		_ShowRandomEntry = false;
		protected bool		_ShowThumbnails = true;
		protected int		_ThumbnailWidth = 96;
		protected bool		_AutoPlay;
		protected bool		_LoopVideo;
		protected bool		_CenterPlayer;
		protected bool		_PopupPlayer;
		/// <summary>
		/// The text before the first '/' is split on ';' into caption, width, height, left and top
		/// for the popup link; the text after the '/' is written raw into the footer. A caption
		/// starting with '&gt;' or '=' aligns the link right or center, and one starting with '!'
		/// makes it a plain link.
		/// </summary>
		protected string	_ShowPopup = "";
		/// <summary>
		/// Pipe-separated key=value pairs parsed in CreateChildControls, for example
		/// "css=...|trace=1". Unknown keys are ignored.
		/// </summary>
		protected string	_Options = "";
		/// <summary>
		/// When empty, the license lookup falls back to the AEYT and AEWB app settings, then to a
		/// License.txt file in the feature folder.
		/// </summary>
		protected string	_LicenseKey = "";
		/// <summary>
		/// Start of the 30-day evaluation window that applies when no license key is found. If it
		/// was never set it stays DateTime.MinValue, so the evaluation counts as expired.
		/// </summary>
		protected DateTime	_InstallDate;
		
		/// <summary>
		/// All player, caption and script markup collects here during rendering and is written out
		/// only by WriteOutput.
		/// </summary>
		protected string outputHtml = "";
		string cssStyle = "";
		string dmp = "";
		/// <summary>
		/// Appended to every embed URL. The "options" key in Options replaces it with "&amp;" plus
		/// the given value, or with nothing when the value is empty.
		/// </summary>
		string youTubeOptions = "&rel=0";
		string popupWidth = "640";
		string popupHeight = "480";
		int	nbrPlaylistColumns = 1;
		string popupOptions = "";
		
		/// <summary>
		/// Minutes to cache YouTube metadata per video id. At 0 the cache is neither read nor
		/// filled.
		/// </summary>
		int cacheDuration = 1440;
		/// <summary>
		/// When false, or on SharePoint versions below 14, the player is rendered as an
		/// object/embed pair instead of an iframe.
		/// </summary>
		bool useIframe = true;
		
		string [] filterConnectionValues = new string[9];
		string [] filterConnectionColumn = new string[9];
		bool showTimeDelta = true;
		/// <summary>
		/// Tooltip text for thumbnails and the play button. It can be changed with the "playvideo"
		/// option.
		/// </summary>
		string playVideo = "Play video..";

		IWebPartRow myProvider;
		DataRowView	myDRV;
		bool trace = false;
		
		/// <summary>
		/// Hidden input added in CreateChildControls. Its view-state value holds the last URL
		/// played from a connected row.
		/// </summary>
		HtmlInputHidden tbox;
		/// <summary>
		/// Set by "clicks=1". It loads jQuery and makes each playlist click post the item id to a
		/// click-counting page.
		/// </summary>
		bool clicksEnabled = false;
		/// <summary>
		/// Major build of the local farm. The "spversion" option can override it for rendering, but
		/// OnLoad always uses the real farm value.
		/// </summary>
		int SPVersion;
		bool videoThumbnailOnTop = false;
		/// <summary>
		/// Set in CreateChildControls from the query string and the title, then checked first in
		/// RenderContents.
		/// </summary>
		bool isDisabled = false;
		bool forceSSL = false;
		/// <summary>
		/// When above 0, feed descriptions in the playlist are cut to this many words.
		/// </summary>
		int nbrWords = 0;
		int SPBuild;
		int nbrFilterConnections;
		List<IFilterValues>	filterProviders = new List<IFilterValues>();
		/// <summary>
		/// Number of consumer parameters offered to each filter provider, named "Filter Value {1}"
		/// through "Filter Value {20}".
		/// </summary>
		const int FilterNumber = 20;
		const string FilterNamePrefix = "Filter Value ";
		/// <summary>
		/// Set by "caption=1". It adds a caption panel next to the player, filled by the generated
		/// setCaptionN script.
		/// </summary>
		bool showCaption = false;
		IWebPartField myFieldProvider;
		/// <summary>
		/// Text from the field connection. The list playlist uses it as a case-insensitive
		/// substring filter on titles and descriptions.
		/// </summary>
		string myConnField;
		
		#region Web Part Options
		
		/// <summary>
		/// Each option below is WebBrowsable and Personalizable, so it shows in the tool pane and
		/// is stored per personalization scope. The setters store values without checks;
		/// RenderContents interprets them.
		/// </summary>
		[WebBrowsable(true), Personalizable, WebDisplayName("Site Name"),
		WebDescription("Enter the name of the site")]
		public string SiteName
		{
			get {return _SiteName; }
			set { _SiteName = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("List Name"),
		WebDescription("Enter the name of the list")]
		public string ListName
		{
			get {return _ListName; }
			set { _ListName = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("View Name"),
		WebDescription("Enter the name of the List View (optional)")]
		public string ViewName
		{
			get {return _ViewName; }
			set { _ViewName = value; }
		}
		
		/// <summary>
		/// Accepted forms are "column=ColumnName" (choose the URL column), "id=value", "top", a
		/// list item ID or file name, a YouTube video URL, a playlist URL containing "list=", or a
		/// channel URL containing "/channel/".
		/// </summary>
		[WebBrowsable(true), Personalizable, WebDisplayName("Video Embed URL (optional)"),
		WebDescription("Enter the Youtube embed code to select a specific video")]
		public string MovieName
		{
			get {return _MovieName; }
			set { _MovieName = value; }
		}
		/// <summary>
		/// Only whole numbers fit this property. A value of 0 is rendered as a 100% width.
		/// </summary>
		[WebBrowsable(true), Personalizable, WebDisplayName("Player width (px)"),
		WebDescription("Enter the Player width in pixels or percent")]
		public int PlayerWidth
		{
			get {return _PlayerWidth; }
			set { _PlayerWidth = value; }
		}
		[WebBrowsable(true), Personalizable, WebDisplayName("Player height (px)"),
		WebDescription("Enter the Player height in pixels or percent")]
		public int PlayerHeight
		{
			get {return _PlayerHeight; }
			set { _PlayerHeight = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("Show Title"),
		WebDescription("Show the Video title")]
		public bool ShowTitle
		{
			get {return _ShowTitle; }
			set { _ShowTitle = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("Show Description"),
		WebDescription("Show the Video description ")]
		public bool ShowDescription
		{
			get {return _ShowDescription; }
			set { _ShowDescription = value; }
		}

		[WebBrowsable(true), Personalizable, WebDisplayName("Show Likes"),
		WebDescription("either display or suppress the number of Likes")]
		public bool ShowLikes
		{
			get {return _ShowLikes; }
			set { _ShowLikes = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("Show Playlist"),
		WebDescription("Show the specified Sharepoint list as a play list to manually select a media file for play-back")]
		public bool ShowPlaylist
		{
			get {return _ShowPlaylist; }
			set { _ShowPlaylist = value; }
		}
		
		/// <summary>
		/// Leading markers change the layout. "=" or "Cards" gives card markup, "&gt;" or
		/// "&gt;&gt;" puts the playlist beside the player, and a following "|" adds a scrolling
		/// container. Trailing "/showtop", "/groupby=Column" and "/nobutton" are stripped off and
		/// applied as flags.
		/// </summary>
		[WebBrowsable(true), Personalizable, WebDisplayName("Playlist Template"),
		WebDescription("optionally enter the List columns (surrounded by curly braces) to be displayed in the Playlist")]
		public string PlaylistTemplate
		{
			get {return _PlaylistTemplate; }
			set { _PlaylistTemplate = value; }
		}
		[WebBrowsable(true), Personalizable, WebDisplayName("Nbr. of Videos displayed"),
		WebDescription("Enter the maximum number of videos to be displayed in the playlist")]
		public int NbrVideos
		{
			get {return _NbrVideos; }
			set { _NbrVideos = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("Show Random Entry"),
		WebDescription("select a random video from the specified playlist")]
		public bool ShowRandomEntry
		{
			get {return _ShowRandomEntry; }
			set { _ShowRandomEntry = value; }
		}

		[WebBrowsable(true), Personalizable, WebDisplayName("Show Video Thumbnails"),
		WebDescription("show or hide the video thumbnails in the video playlist")]
		public bool ShowThumbnails
		{
			get {return _ShowThumbnails; }
			set { _ShowThumbnails = value; }
		}

		[WebBrowsable(true), Personalizable, WebDisplayName("Thumbnail Image Width (px)"),
		WebDescription("Enter the Thumbnail image width in pixels")]
		public int ThumbnailWidth
		{
			get {return _ThumbnailWidth; }
			set { _ThumbnailWidth = value; }
		}

		[WebBrowsable(true), Personalizable, WebDisplayName("Autoplay"),
		WebDescription("Automatically start playback of the media file")]
		public bool AutoPlay
		{
			get {return _AutoPlay; }
			set { _AutoPlay = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("Loop Video"),
		WebDescription("Loop the video continuously")]
		public bool LoopVideo
		{
			get {return _LoopVideo; }
			set { _LoopVideo = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("Center YouTube Player"),
		WebDescription("Horizontally center the YouTube player in the available space")]
		public bool CenterPlayer
		{
			get {return _CenterPlayer; }
			set { _CenterPlayer = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("Use Popup Player"),
		WebDescription("Open the video in a popup window")]
		public bool PopupPlayer
		{
			get {return _PopupPlayer; }
			set { _PopupPlayer = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("Video Popup Link"),
		WebDescription("Enter the caption for the optional 'Show video in popup window' link")]
		public string ShowPopup
		{
			get {return _ShowPopup; }
			set { _ShowPopup = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("Options"),
		WebDescription("Enter additional web part options as needed")]
		public string Options
		{
			get {return _Options; }
			set { _Options = value; }
		}
		
		[WebBrowsable(true), Personalizable, WebDisplayName("License Key"),
		WebDescription("Enter your Product License Key")]
		public string LicenseKey
		{
			get {return _LicenseKey; }
			set { _LicenseKey = value; }
		}
		/// <summary>
		/// Not browsable, so it can only be set through personalization data or code.
		/// </summary>
		[WebBrowsable(false), Personalizable, WebDisplayName("Install Date")]
		public DateTime InstallDate
		{
			get {return _InstallDate; }
			set { _InstallDate = value; }
		}

		#endregion
		
		/// <summary>
		/// Callback for the field connection. Null and DBNull are ignored, so the previous value is
		/// kept. Any other value is cast to string, and a non-string value throws
		/// InvalidCastException.
		/// </summary>
		private void ReceiveField(object objField)
		{
				if (trace) dmp += "<li>ReceiveField";

				if ( (objField != null) && (! (objField is System.DBNull)) )
				{
					myConnField = (string) objField;

				if (trace) dmp += "<li>Data received via field connection=" + myConnField;
				}
		}
		
		/// <summary>
		/// Keeps the provider and asks for its value right away. The value arrives through
		/// ReceiveField and is stored in myConnField for the list playlist filter.
		/// </summary>
		[ConnectionConsumer("Field", "MyFieldConsumer")]
		public void SetConnectionInterface(IWebPartField fieldProvider)
		{
			myFieldProvider = fieldProvider;
			fieldProvider.GetFieldValue(new FieldCallback(ReceiveField));

			dmp += "<li>FieldConsumer is connected";
		}


/// <summary>
/// Consumer for filter providers, which may be connected more than once. Each provider is kept in
/// filterProviders and told which parameters this part accepts.
/// </summary>
[ConnectionConsumer("Filter Values", "AEListSearchFilterValuesProvider", AllowsMultipleConnections=true)]
public void SetConsumerFilterConnection(IFilterValues filterProvider)
{
	dmp += "<li>Set Consumer Filter Connection, Set Consumer Parameters (IFilterValues)";

    this.filterProviders.Add(filterProvider);

    // Set the ConsumerParameters.
    if (filterProvider != null)
    {
        List<ConsumerParameter> parameters = new List<ConsumerParameter>();
        // Builds the parameter names with literal braces. For index 3 the name is "Filter Value
        // {3}". Each parameter accepts a single value, multiple values or the all-values marker.
        for (int index = 1; index <= FilterNumber; index++)
        {
            parameters.Add(new ConsumerParameter(
                FilterNamePrefix + "{" + index + "}",
                ConsumerParameterCapabilities.SupportsSingleValue | ConsumerParameterCapabilities.SupportsMultipleValues |
                    ConsumerParameterCapabilities.SupportsAllValue));
        }

        filterProvider.SetConsumerParameters(new ReadOnlyCollection<ConsumerParameter>(parameters));
    }
}



		/// <summary>
		/// Row callback for the row connection. A null row leaves myDRV null, which RenderContents
		/// checks before reading any columns.
		/// </summary>
		private void GetRowData(object rowData)
		{
			myDRV = (DataRowView) rowData;
		}
		

		/// <summary>
		/// Adds one custom editor part. Its ID is based on this part's ID so that several instances
		/// on a page do not collide.
		/// </summary>
		public override EditorPartCollection CreateEditorParts()
		{
			ArrayList editorParts = new ArrayList();
			MyEditor editorPart = new MyEditor();
			editorPart.ID = this.ID + "_editorPart";
			editorParts.Add(editorPart);
			return new EditorPartCollection(editorParts);
		}
		
		/// <summary>
		/// Returns early when the part is disabled by query string or title, the same test
		/// CreateChildControls repeats for its isDisabled field.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

				// if web part title ends with /disabled, do nothing..
			if (this.Page.Request.QueryString["AEdisabled"] == "1" || this.Title.EndsWith("/disabled")) return;

				dmp += "<li><b>OnLoad</b>";
			
				//	adapt UI to SP version
			SPVersion = SPFarm.Local.BuildVersion.Major;

			// UserAgent can be null, so it falls back to an empty string before lowercasing.
			string ua = (HttpContext.Current.Request.UserAgent ?? "").ToLower();
			
			dmp += "<br>UA=" + ua;
			
			// On major version 14, unless the user agent contains "chrome/" or Options contains
			// "IE10=0", an X-UA-Compatible IE=10 meta tag is inserted at position 0 of the page
			// header, so it comes before the other head elements.
			if (SPVersion == 14 && ! ua.Contains("chrome/") && ! _Options.Contains("IE10=0"))
			{
				dmp += "<br>setting IE10 Mode..";
        		HtmlMeta objMeta = new HtmlMeta();
        		objMeta.HttpEquiv = "X-UA-Compatible";
        		objMeta.Content = "IE=10";
        		this.Page.Header.Controls.AddAt(0, objMeta);
			}
		}
		
		/// <summary>
		/// Parses Options into fields, sets the CSS class, adds the hidden input and registers the
		/// Likes and jQuery scripts. It runs before RenderContents, which depends on every value
		/// set here.
		/// </summary>
		protected override void CreateChildControls()
		{		
				// if web part title ends with /disabled, do nothing..
			isDisabled = this.Page.Request.QueryString["AEdisabled"] == "1" || this.Title.EndsWith("/disabled");
			
			if (isDisabled) return;
				
			dmp += "<li><b>CreateChildControls</b>";
				
			base.CreateChildControls();

			// The AE_jQueryUrl app setting gives the default. The "jquery" option overrides it,
			// and the value "none" suppresses the include.
			string jqueryUrl = System.Configuration.ConfigurationSettings.AppSettings["AE_jQueryUrl"];
			string wpClassName = "";

			SPVersion = SPFarm.Local.BuildVersion.Major;
			SPBuild = SPFarm.Local.BuildVersion.Build;
			
				//	parse Options...
			string sp, spval;
			int k;
			// Each item splits at its first '=', so values may themselves contain '='. For
			// "css=.a{x:1}|columns=2|trace=1" this sets cssStyle to ".a{x:1}", nbrPlaylistColumns
			// to 2 and trace to true. An item with no '=', or one that starts with '=', keeps the
			// whole text as its key and gets an empty value.
			foreach (string option in _Options.Split('|') )
			{
				sp = option;
				spval = "";

				k = sp.IndexOf("=");
				if (k > 0)
				{
					spval = sp.Substring(k+1);
					sp = sp.Substring(0, k);
				}
				switch (sp.ToLower())
				{
					// For "options=controls=0" the value becomes "&controls=0". "options=" with
					// nothing after it clears the default "&rel=0".
					case "options": youTubeOptions = spval;
									if (string.IsNullOrEmpty(youTubeOptions)) break;
									youTubeOptions = "&" + youTubeOptions;
									break;
					case "css"			: cssStyle		= spval; break;
					case "jquery"		: jqueryUrl 	= spval; break;
					case "clicks"		: clicksEnabled = (spval == "1"); break;
					case "thumbnailontop" : videoThumbnailOnTop = (spval == "1"); break;
					// int.Parse throws FormatException on a non-numeric value. That ends
					// CreateChildControls before the CSS class, hidden input and scripts are set
					// up.
					case "columns"		: nbrPlaylistColumns = int.Parse(spval);break;
					// Prefixed with a comma because it is spliced into the showModalDialog object
					// literal, right after the title property.
					case "popupoptions" : popupOptions	= "," + spval;break;
					case "ssl"			: forceSSL		= (spval == "1"); break;
					case "spversion"	: SPVersion		= int.Parse(spval);break;
					case "cache"		: cacheDuration = int.Parse(spval);break;
					case "iframe"		: useIframe		= (spval == "1");break;
					case "more"			: nbrWords		= int.Parse(spval);break;
					case "caption"		: showCaption	= (spval == "1");break;
					case "playvideo"	: playVideo		= spval;break;
					case "wpclass"		: wpClassName	= spval;break;
					case "trace"		: trace			= (spval == "1");break;
				}
				dmp += "<li>Option " + sp + "=" + spval;
			}
			if (trace) dmp += "<li>SP Version=" + SPVersion + "|Build=" + SPBuild;
			
			// The "wpclass" option replaces the default classes completely instead of adding to
			// them.
			if (!string.IsNullOrEmpty(wpClassName))
			{
				this.CssClass = wpClassName;
			}
			else
			{
				this.CssClass = "AEYT AEWebpart";
			}
			
			// The hidden input is added again on every request. Its Value comes back through view
			// state, and the row-connection branch compares it to avoid autoplay on a repeat
			// postback.
			tbox = new HtmlInputHidden();
			tbox.EnableViewState = true;
			this.Controls.Add(tbox);

//------------------------ load AELike script
			if (SPVersion >= 15  && _ShowLikes)
			{
				string src = "/_layouts/15/images/ValroLor/AELikes.js";

				if (!this.Page.ClientScript.IsClientScriptBlockRegistered(src))
					{
					string scriptString = string.Format("<script language='javascript' src='{0}'></script>",
												src);
						this.Page.ClientScript.RegisterClientScriptBlock(GetType(), src,
												scriptString);
					}
			}

//------------------------ load jQuery
			if (clicksEnabled)
			{
				bool includeJQuery = true;

				if (!string.IsNullOrEmpty(jqueryUrl))
				{
						if (jqueryUrl == "none") includeJQuery = false;
						if (trace) dmp += "<li>jQuery Url=" +  jqueryUrl;
				}
				else
				{
					jqueryUrl = "https://ajax.googleapis.com/ajax/libs/jquery/1.8.2/jquery.min.js";
				}
				if (!this.Page.ClientScript.IsClientScriptBlockRegistered(jqueryUrl))
				{
					if (includeJQuery)
					{
						string scriptString = string.Format("<script language='javascript' src='{0}'></script>",
													jqueryUrl);
						this.Page.ClientScript.RegisterClientScriptBlock(GetType(), jqueryUrl,
													scriptString);
					}
				}
			}
			
		}


		
		/// <summary>
		/// Row consumer. The row arrives through GetRowData, and RenderContents reads its columns
		/// through the provider's schema.
		/// </summary>
		[ConnectionConsumer("RowProvider")]
		public void SetConnectionInterface(IWebPartRow provider)
		{
			myProvider = provider;
			provider.GetRowData(new RowCallback(GetRowData));
		}


		/// <summary>
		/// Steps run in a fixed order: SSL decision, query-string overrides, MovieName parsing,
		/// instance number, play-once cookie, playlist template flags, license check, source
		/// selection (connected row, feed or SharePoint list), popup link, player script, player
		/// markup, layout, then WriteOutput. Later steps read the locals set by earlier ones.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
				// if /AEdisabled=1 parameter is provided or web part title ends with /disabled, do nothing..
			if (isDisabled) return;

			string sslSuffix = "";
			// "s" is set for HTTPS requests or when the AESSL app setting has any value. useSSL
			// then also needs AEMP_SSL not to be "0", and "ssl=1" forces it. For a plain HTTP
			// request with neither setting and no option, useSSL stays false.
			if (HttpContext.Current.Request.IsSecureConnection) sslSuffix = "s";

				//	force SSL?
			string sslSetting = System.Configuration.ConfigurationSettings.AppSettings["AESSL"];
			if (!string.IsNullOrEmpty(sslSetting)) sslSuffix = "s";
			
			bool useSSL = (sslSuffix != "" && System.Configuration.ConfigurationSettings.AppSettings["AEMP_SSL"] != "0");
			if (forceSSL) useSSL = true;

			string loc = System.Globalization.CultureInfo.CurrentUICulture.Name;
			if (trace) dmp += "<li>Locale Culture=" + System.Globalization.CultureInfo.CurrentUICulture.LCID + ";" + loc;

//------------------------	Check for Query String Parameter

			string myListName = _ListName;
			string myViewName = _ViewName;
			string myMovieName = _MovieName;
			
			// The site override is written to the _SiteName field, not to a local. Later code,
			// including the dispose logic in finally, therefore sees the query-string value.
			if (HttpContext.Current.Request.QueryString["AEYTSitename"] != null)
			{
				_SiteName = HttpContext.Current.Request.QueryString["AEYTSitename"];
			}

			if (HttpContext.Current.Request.QueryString["AEYTListname"] != null)
			{
				myListName = HttpContext.Current.Request.QueryString["AEYTListname"];
			}

			if (HttpContext.Current.Request.QueryString["AEYTViewname"] != null)
			{
				myViewName = HttpContext.Current.Request.QueryString["AEYTViewname"];
			}

			if (HttpContext.Current.Request.QueryString["AEYTFilename"] != null)
			{
				myMovieName = HttpContext.Current.Request.QueryString["AEYTFilename"];
			}

			string urlColumn = "URL";
			bool topVideo = false;
			// "column=Embed Code" sets urlColumn to "Embed Code" and clears the movie name.
			// "id=abc" becomes "abc". "top" sets topVideo and clears the name. Any other value
			// stays as a file name, item ID or URL.
			if (myMovieName.Contains("column="))
			{
				int k = myMovieName.IndexOf("column=");
				urlColumn = myMovieName.Substring(k+7);
				myMovieName = "";
				if (trace) dmp += "<li>URL Column=" + urlColumn;
			}
			else if (myMovieName.StartsWith("id="))
			{
				myMovieName = myMovieName.Substring(3);
				if (trace) dmp += "<li>Movie ID=" + myMovieName;
			}
			else if (myMovieName == "top")
			{
				topVideo = true;
				myMovieName = "";
			}
				
			string movieURL		= myMovieName;
			string movieTitle	= "";
			string movieDescription = "";
			string playlist = "";
			string autoPlay = "false";
			if (_AutoPlay) autoPlay = "true";

			// The shared counter, taken modulo 100, numbers each render so the player element and
			// script functions get distinct names. For example, when the counter reaches 205, i is
			// 5, the player is "EvbeVioPlayer5" and like-button IDs start after 500.
			int i = System.Threading.Interlocked.Increment(ref playerInstanceCounter) % 100;
			string PlayerName = "EvbeVioPlayer" + i;
			
			bool mediaFound = false;
			int connectionMode = 0;
			
			ArrayList cl_arrCaptions = new ArrayList();
			ArrayList cl_arrTitles = new ArrayList();
			
			int vcounter = 0;
			int linkID = i*100;
			
//------------------------	check play once
			if (!string.IsNullOrEmpty(myMovieName) && _AutoPlay && System.Configuration.ConfigurationSettings.AppSettings["AEMP_PlayOnce"] == "1")
			{
				string cookieName = "AEMP_PlayOnce";
				if (! string.IsNullOrEmpty(this.ID))
				{
					string s = this.ID;
					if (trace) dmp += "<li>WebPartID=" + s;

					// The cookie name adds up to 16 characters of the part ID, starting at index
					// 2. A 20-character ID adds characters 2 to 17. A 10-character ID adds 8
					// characters. IDs of two characters or fewer add nothing.
					int j = 16;
					if (s.Length < 18) j = s.Length - 2;
					if (j > 0) cookieName += s.Substring(2,j);
				}

				if (trace) dmp += "<li>Cookie Name=" + cookieName;

				try
				{

					// An existing cookie with Autoplay "1" turns autoplay off for this view. If
					// Created cannot be parsed, the exception skips that check and autoplay stays
					// on.
					HttpCookie recvCookies = HttpContext.Current.Request.Cookies[cookieName];
					if (recvCookies != null)
					{
						DateTime recvCreated = DateTime.Parse(recvCookies.Values["Created"]);
						if (trace) dmp += "<li>Cookie Created on=" + recvCreated;

						if (trace) dmp += "<li>Cookie Value=" + recvCookies.Values["Autoplay"];

						if (recvCookies.Values["Autoplay"] == "1") autoPlay = "false";

					}
				}
				catch (Exception ex)
				{
					if (trace) dmp += "<li>Cookie Read Error:" + ex.Message;
				}

				//create a cookie
				HttpCookie responseCookies = new HttpCookie(cookieName);
				responseCookies.Values["Autoplay"] = "1";
				responseCookies.Values["Created"] = DateTime.Now.AddSeconds(5).ToString();


				responseCookies.Expires = DateTime.Now.AddDays(1); //expires in 1 day
				HttpContext.Current.Response.Cookies.Add(responseCookies);

			}
			
			
			// Trace of ">|{Title}/groupby=Category": ">" gives ptDisplay 1, "|" turns on
			// drill-down, and "/groupby=" (9 characters) leaves ptGroupBy "Category" and pt
			// "{Title}". Everything after "/groupby=" is taken as the column name, so "/nobutton"
			// must come before it.
			string pt			= _PlaylistTemplate;

				// Drill-Down
			if (pt.EndsWith("/showtop"))
			{
				topVideo = true;
				pt = pt.Replace("/showtop", "");
			}

			int ptDisplay = 0;
			bool ptDrillDown = false;
			string ptGroupBy = "";
			bool buttonEnabled = true;
			bool plCards = false;
			
			// "=" and "Cards" exclude the ">" forms. Card layouts are never put side by side with
			// the player.
			if (pt.StartsWith("="))
			{
				plCards = true;
				pt = pt.Substring(1);
			}
			else if (pt.StartsWith("Cards"))
			{
				plCards = true;
				pt = @"<div class=AEYTCards style='float:left;position:relative;padding:7px;width:175px;height:260px;margin:4px;border:1px solid silver'>{preview}<br><a class=AEYTtitle style='font-size:14px' {url}>{title}</a><p class=AEYTbody style='font-size:12px;line-height:17px;margin-top:2px;overflow:hidden;max-height:85px'>{description}</p><div class=AEYTfooter style='position:absolute;bottom:4px;font-size:12px'>{date} {likes}</div></div>";
			}
			else if (pt.StartsWith(">"))
			{
				pt = pt.Substring(1);
				ptDisplay = 1;
				if (pt.StartsWith(">"))
				{
					pt = pt.Substring(1);
					ptDisplay = 2;
				}
			}

			if (pt.StartsWith("|"))
			{
				pt = pt.Substring(1);
				ptDrillDown = true;
			}
			
			if (pt.Contains("/groupby="))
			{
				int k = pt.IndexOf("/groupby");
				
				ptGroupBy = pt.Substring(k+9);
				if (trace) dmp += "<li>Playlist GroupBy=" + ptGroupBy;
				pt = pt.Remove(k);
			}
			
			if (pt.Contains("/nobutton"))
			{
				buttonEnabled = false;
				pt = pt.Replace("/nobutton", "");
			}
				
			// licenseMode stays 0 unless a key validates or the evaluation window is still open.
			// At 0, only the message is written and all player and list work below is skipped.
			string licenseMsg = "";
			int licenseMode = 0;	// default: not licensed

			string licenseCode = _LicenseKey;
			if (string.IsNullOrEmpty(licenseCode)) licenseCode = System.Configuration.ConfigurationSettings.AppSettings["AEYT"];
			if (string.IsNullOrEmpty(licenseCode)) licenseCode = System.Configuration.ConfigurationSettings.AppSettings["AEWB"];
			if (string.IsNullOrEmpty(licenseCode))
			{
				try
				{
					// Finds the feature folder from the mapped _layouts path. The "\14" segment is
					// swapped for the running version, then the last path segment is replaced. For
					// example "C:\x\14\TEMPLATE\LAYOUTS" becomes
					// "C:\x\15\TEMPLATE\Features\ValroLor\" on version 15.
					string aPath = HttpContext.Current.Server.MapPath("~\\_layouts");
					if (SPVersion == 15) aPath = aPath.Replace("\\14", "\\15");
					else if (SPVersion == 16) aPath = aPath.Replace("\\14", "\\16");
					aPath = aPath.Substring(0, aPath.LastIndexOf("\\")) + "\\Features\\ValroLor\\";
					if (trace) dmp += "<li>Feature Folder=" + aPath;
					System.IO.StreamReader objReader = new System.IO.StreamReader (aPath + "License.txt");
					licenseCode = objReader.ReadToEnd();
					if (trace) dmp += "<li>LicKey read (" + licenseCode.Length + " chars)";
					objReader.Close();
				}
				catch (Exception ex)
				{
					if (trace) dmp += "<li>License File Read Error:" + ex.Message;
				}
			}
			if (licenseCode == null || licenseCode.Length == 0)
			{
				// Without any key, the evaluation runs 30 days from InstallDate, and the remaining
				// days are reported through the static licenseInfo.
				TimeSpan tsLicense = DateTime.Now - _InstallDate;
				if (tsLicense.Days > 30)
					licenseMsg = "30 day Evaluation period has expired!";
				else
				{
					licenseMode = 4;	// Evaluation copy - 30 days
					licenseInfo = "30 day Evaluation period: " + (30 - tsLicense.Days) + " days left";
				}
			}
			else
			{
				// The key is split on dashes, and its fields are checked for prefix, platform
				// version, checksum and validity period. Too few fields or a non-numeric field
				// throws and ends in the "License Key Error" message.
				try
				{
					licenseInfo = "";
					licenseMsg = "Invalid License Key";
					string[] items = licenseCode.Split('-');
					if (items[0] == "AEYT" && (items[1] == "2" || items[1] == "3") || items[0] == "AEWB")
					{
						int client = Int32.Parse(items[2]);
						int count = Int32.Parse(items[3]);
						int days = Int32.Parse(items[4]);
						if (SPVersion == 16 && SPBuild > 10000 && count < 28130 && days != 11)
						{
							licenseMsg = "No valid SP 2019 License Key";
						}
						else if (SPVersion == 16 && count < 27254 && days != 11)
						{
							licenseMsg = "No valid SP 2016 License Key";
						}
						else
						{
						int max = (items[0][2] - 64)*1000 + (items[0][3] - 64);
						int chksum = (client + count + days + max) % 999;
						if (items[0] == "AEWB") chksum = (client + count) % 99;
						if (chksum == Int32.Parse(items[5]))
						{
							DateTime appDT = new DateTime(1951, 10, 17);
							TimeSpan ts = DateTime.Now - appDT;
							int licDays = ts.Days;
							if (licDays <= count)
							{
								licenseMsg = "";
								licenseMode = 4;
								if (days == 11) licenseMsg = "Evaluation copy:" + (count - licDays) + " days left";
							}
							else
								licenseMsg = "Trial License has expired!";
						}
						}
					}
				}
				catch
				{
					licenseMsg = "License Key Error";
				}
			}
			if (licenseMode == 0)
			{
				licenseMsg += "<br><b><a href='http://www.torvatec.com/apps/page.asp?Q=5831'><font color=#cc0000>Evaluation Version</font></a></b> (&copy; 2021 <a href='http://www.torvatec.com'>TORVATEC ENGINEERING AG</a>)";
			}
			else
			{

				
				// Connected row mode. connectionMode 1 means a provider exists, and 2 means a row
				// was delivered. A row with ListName, ViewName or MovieName columns sets the mode
				// back to 0, so the row then redirects the SharePoint list lookup instead of
				// naming a video.
				if (myProvider != null)
				{
					connectionMode = 1;	// enable list access
				
				if (trace) dmp += "<li>Webpart is connected..";
				
					PropertyDescriptorCollection schema = myProvider.Schema;
					if (schema != null && schema.Count > 0 && myDRV != null)
					{
						if (trace)
						{
							dmp += "<br>Row selected..";
							dmp += "<br>ViewState=" + tbox.Value + "|postback=" + this.Page.IsPostBack;
						}
					
						connectionMode = 2;
						int i1 = 0;
						// Schema properties and row values are walked in step by index. DocUrl and
						// Title are matched by property name; the other columns are matched by
						// display name.
						foreach (PropertyDescriptor thisProperty in schema)
						{
							if (trace) dmp += "<li>Selected row ID=" + i1;
							if (myDRV.Row[i1] != null && (! (myDRV.Row[i1] is System.DBNull)) )
							{
								if (trace) dmp += "<li>" + thisProperty.DisplayName + ";" + thisProperty.Name + "=" + myDRV.Row[i1].ToString();
								
								if (thisProperty.Name == "DocUrl")
								{
									movieURL = myDRV.Row[i1].ToString();
								}
								else if (thisProperty.Name == "Title")
								{
									movieTitle = myDRV.Row[i1].ToString();
									
								}
								else switch (thisProperty.DisplayName)
								{
									case "URL":
												movieURL = myDRV.Row[i1].ToString();
												int urlComma = movieURL.IndexOf(",");
												if (urlComma >= 0) movieURL = movieURL.Substring(0, urlComma);
												if (movieURL.Contains("/playlist?"))
													{
													myMovieName = movieURL;
													}
												break;
									case "Description":
												movieDescription = myDRV.Row[i1].ToString();
												break;
									case "ListName":
												myListName = myDRV.Row[i1].ToString();
												connectionMode = 0;
												break;
									case "ViewName":
												myViewName = myDRV.Row[i1].ToString();
												connectionMode = 0;
												break;
									case "MovieName":
												myMovieName = myDRV.Row[i1].ToString();
												connectionMode = 0;
												break;
								}
							}
							i1 ++;
						}
						if (! string.IsNullOrEmpty(movieURL))
						{
							// On a postback where the row's URL equals the stored one, autoplay is
							// turned off, so an unrelated postback does not restart the same
							// video.
							if (this.Page.IsPostBack && tbox.Value == movieURL) autoPlay = "false";
							if (trace) dmp += "<li>setting ViewState=" + movieURL + "|" + autoPlay;
							tbox.Value = movieURL;
						}
						
						if (connectionMode > 0)
						{
							// RenderContents does not call the base implementation, so the hidden
							// input is written into the page only here.
							this.EnsureChildControls();
							this.RenderChildren(writer);
						}
					}
				}
				
				// The "new" icon path includes the web's language ID.
				string imgNew = "<img src='/_layouts/" + Microsoft.SharePoint.SPContext.Current.Web.Language + "/images/new.gif' alt='New' border=0 title='New' class='ms-newgif' />"; 
			
				// playlist styling
				string plStyle = System.Configuration.ConfigurationSettings.AppSettings["AEMP_PlaylistItemStyle"];
				string plButton = "";
				bool joinPlaylist = false;
				
				// Table-based playlists open their table here. Card layouts build no table at all.
				if (_ShowPlaylist && ! plCards)
				{
					string plTableStyle = System.Configuration.ConfigurationSettings.AppSettings["AEMP_PlaylistStyle"];

					if (ptDrillDown)
						playlist = playlist + "<div class=AEYTscroll style='height:" + _PlayerHeight+ "px;overflow-y:scroll'>";

					int tableMargin = 7;
					if (ptDisplay == 1) tableMargin = 0;
					playlist = playlist + "<table class=AEYTplaylist style='margin-top:" + tableMargin + "px;" + plTableStyle + "' cellpadding=2>";
					
					// The play-button image comes from the AEMP_PlaylistButton app setting, or
					// else from a version-specific layouts path. It is wrapped in an img tag with
					// the playVideo tooltip.
					if (buttonEnabled)
					{
						plButton = System.Configuration.ConfigurationSettings.AppSettings["AEMP_PlaylistButton"];
						if (string.IsNullOrEmpty(plButton))
						{
							if (SPVersion >= 15)
								plButton = "/_layouts/15/images/ValroLor/play.gif";
							else
								plButton = "/_layouts/images/ValroLor/play.gif";
						}
						plButton = "<img src='" + plButton + "' border=0 title='" + playVideo + "'>";
					}
				}
				
				// Feed mode is chosen by ListName "playlist=ID" or "search=terms", or by a
				// MovieName URL containing "/playlist?" or "/channel/".
				if (myListName.ToLower().StartsWith("playlist=") || myListName.ToLower().StartsWith("search=") || myMovieName.Contains("/playlist?") || myMovieName.Contains("/channel/"))
				{
			
					//	RSS Feed address
					string myRSSFeed = "http://www.youtube.com/feeds/videos.xml?playlist_id=";
			
					// "playlist=PL123" appends "PL123" to the playlist feed address. For a URL
					// with "list=PL123", everything after "list=" is appended. For
					// ".../channel/UC9" the channel feed for "UC9" is used instead.
					if (myListName.ToLower().StartsWith("playlist=")) myRSSFeed += myListName.Substring(9);
					else if (myMovieName.Contains("/playlist?"))
					{
						int j = myMovieName.IndexOf("list=");
						if (j > 0) myRSSFeed += myMovieName.Substring(j+5);
						myMovieName = "";
						movieURL = "";
						// For a joined playlist, the JavaScript title and caption arrays are not
						// generated later.
						joinPlaylist = true;
					}
					else if (myMovieName.Contains("/channel/"))
					{
						int j = myMovieName.IndexOf("/channel/");
						if (j > 0) myRSSFeed = "http://www.youtube.com/feeds/videos.xml?channel_id=" + myMovieName.Substring(j+9);
						myMovieName = "";
						movieURL = "";
					}
					else if (myListName.ToLower().StartsWith("search="))
					{
						myRSSFeed = "http://gdata.youtube.com/feeds/api/videos?q=" + myListName.Substring(7);
					}
					
					int nbrCache = 0;
					bool noCache = (nbrCache == 0);
					XmlDataDocument yt = new XmlDataDocument();
					
					try
					{
						if (trace) dmp += "<li>loading:" + myRSSFeed;

						string cacheName = "AEYT_" + myRSSFeed;
						if ((! noCache) && (HttpContext.Current.Cache[cacheName] != null))
						{
							try
							{
								if (trace) dmp += "<br>loading from cache:" + myRSSFeed;

								yt = (XmlDataDocument) HttpContext.Current.Cache[cacheName];
							}
							catch (Exception ex)
							{
								writer.Write("Cache Fetch Error:" + ex.Message);
							}
						}
						else
						{
							// DtdProcessing.Ignore lets feeds that carry a DOCTYPE load without
							// throwing. XmlReader.Create downloads the URL itself.
							XmlReaderSettings feedSettings = new XmlReaderSettings();
							feedSettings.DtdProcessing = DtdProcessing.Ignore;
							using (XmlReader feedReader = XmlReader.Create(myRSSFeed, feedSettings))
							{
								yt.Load(feedReader);
							}
							
							if (!noCache)
							{
							try
								{
								if (trace) dmp += "<br>adding to cache:" + myRSSFeed;

								HttpContext.Current.Cache.Add(cacheName, yt, null, DateTime.Now.AddMinutes(nbrCache), System.Web.Caching.Cache.NoSlidingExpiration,CacheItemPriority.Normal, null);
								}
								catch (Exception ex)
								{
									writer.Write("Cache Add Error:" + ex.Message);
								}
								
							}
						}
						// Sample YouTube Feed (single entry):
						
						//<feed ...>
						// <entry>
						//	<media:group>
						//		<media:title type="plain">>
						//		<media:keywords>
						//		<media:description type="plain">
						//		<media:content url="http://www.youtube.com/v/Cs0giqYMDws?version=3">	<< VIDEO URL
						// </entry>
						//</feed>
						
						
										
						string xml = yt.InnerXml;
						// Atom feeds (root text contains "<feed ") have their updated value cut to
						// the first ten characters, the date part of an ISO timestamp.
						bool syndicationXml = xml.Contains("<feed ");

						string tagEntry	= "entry";
						string tagDate		= "updated";
						string tagDesc  = "content";
						XmlNodeList feeds = yt.GetElementsByTagName(tagEntry);
						if (trace) dmp += "<li>Nbr. of posts found:" + feeds.Count;
						
							// check if a random entry should be selected
						int randomCounter = -1;
						// Next(count) returns a value from 0 to count-1, or 0 for an empty feed.
						// Without random selection, randomCounter stays -1 and matches no entry.
						if (_ShowRandomEntry)
						{
							Random randomNumber = new Random(DateTime.Now.Millisecond);
							randomCounter = randomNumber.Next(feeds.Count);
							if (trace) dmp += "<li>Random selected:" + randomCounter;
						}
						
			string ytDate = "";
			string ytTitle = "";
			string ytDescription = "";
			string ytUrl = "";
			string posterFile = "";
			int vCnt = 0;
						
						// Reads each entry's title, updated date and content. It then looks inside
						// each child node for media:content, media:description and
						// media:thumbnail, which only the media:group child holds.
						foreach (XmlNode xmli in feeds)
						{
				if (trace) dmp += "<li>get next item..";
			
				ytTitle = "";
				if (xmli["title"] != null) ytTitle = HttpUtility.HtmlEncode(xmli["title"].InnerText);
				if (trace) dmp += "<br>" + ytTitle;
				ytDate = "";
				if (xmli[tagDate] != null) ytDate = xmli[tagDate].InnerText;
				if (trace) dmp += "- pubDate (" + tagDate + ")=" + ytDate;

				if (syndicationXml)
					ytDate = ytDate.Substring(0,10);

				if (trace) dmp += "|" + ytDate;
				ytDescription = "";
				if (xmli[tagDesc] != null) ytDescription = HttpUtility.HtmlEncode(xmli[tagDesc].InnerText.Trim());

				if (trace) dmp += "- description=" + ytDescription;

				if (xmli["media:group"] != null)
				{
						foreach (XmlNode cd in xmli.ChildNodes)
						{
						if (cd["media:content"] != null)
						{
							ytUrl = cd["media:content"].GetAttribute("url");
							
							// Everything from "&feature=" on is dropped. For example
							// "...?v=abc&feature=share" becomes "...?v=abc".
							int featurePos = ytUrl.IndexOf("&feature=");	// Issue #191 - don't send any query string parameters..
							if (featurePos > 0) ytUrl = ytUrl.Substring(0, featurePos);
							if (trace) dmp += "- player=" + ytUrl;
							// Entry 0 sets the main video first, and the random entry overwrites
							// it when reached, so with random selection the random entry wins.
							if (vCnt == 0 || vCnt == randomCounter)
							{
								movieTitle = ytTitle;
								movieURL = ytUrl;
							}
						}
						if (cd["media:description"] != null)
						{
							ytDescription = HttpUtility.HtmlEncode(cd["media:description"].InnerText);
							if (vCnt == 0 || vCnt == randomCounter)	movieDescription = ytDescription;
						}
						if (cd["media:thumbnail"] != null)
							{
							posterFile = cd["media:thumbnail"].GetAttribute("url");
							}
						}
				}
				// Without a playlist, the loop stops at entry 0, or at the random index when one
				// was drawn, before vCnt is incremented.
				if (_ShowPlaylist)
				{
							int plThumbnailWidth = 90;
							if (! plCards)
							{
								if (videoThumbnailOnTop)
								{
									playlist = playlist + "<tr class=AEYTthumbnailrow><td width=100% colspan=2 class=AEYTthumbnail style='" + plStyle + "' valign=top>";
									plThumbnailWidth = 98;
								}
								else
									playlist = playlist + "<tr class=AEYTplaylistrow><td width=8% class=AEYTthumbnail style='" + plStyle + "' valign=top>";
							}
					string urlVideoID = "";

							if (useSSL) ytUrl = ytUrl.Replace("http:", "https:");
							ytUrl		= ytUrl.Replace("//youtu.be/", "//www.youtube.com/embed/");
							ytUrl		= ytUrl.Replace("/watch?v=", "/v/");

							// YouTube URL format:
							// http://www.youtube.com/v/Cs0giqYMDws?version=3
							// https://www.youtube.com/embed/RXYuceL8cnc
							int q = ytUrl.IndexOf("/v/");
							if (q > 0)
							{
								urlVideoID = ytUrl.Substring(q+3);
							q = urlVideoID.IndexOf("?");
							if (q > 0) urlVideoID = urlVideoID.Substring(0, q);
							}
							else
							{
							q = ytUrl.IndexOf("/embed/");
							if (q > 0)
							{
								urlVideoID = ytUrl.Substring(q+7);
								q = urlVideoID.IndexOf("/");
								if (q > 0) urlVideoID = urlVideoID.Substring(0, q);
							}
							}
					
							if (SPVersion >= 14)
							ytUrl = ytUrl.Replace("/v/", "/embed/");

							if (! ytUrl.Contains("?version=3") && ! ytUrl.Contains("&version=3"))
							{
								// With a '&' present, "&version=3" is inserted before the first
								// one. For example ".../v/x?a=1&b=2" becomes
								// ".../v/x?a=1&version=3&b=2".
								q = ytUrl.IndexOf("&");
								if (q > 0) ytUrl = ytUrl.Insert(q, "&version=3");
								else ytUrl += "?version=3";
							}

							// From here on, ytUrl holds an unfinished opening anchor tag. The code
							// after this adds either ">" or a title attribute. Version 14 and
							// later opens a SharePoint modal dialog; older versions call
							// window.open.
							if (_PopupPlayer)
							{
								if (SPVersion >= 14)
									ytUrl = "<a onclick=\"javascript:function showVideoDialog(){SP.UI.ModalDialog.showModalDialog({url:'" + ytUrl + youTubeOptions + "', title:'Video'" + popupOptions + "})}showVideoDialog();\" href='#'";
								else
								ytUrl = "<a href='javascript:' onClick=\"javascript:window.open('" + ytUrl + youTubeOptions + "','video','toolbar=0,location=0,directories=0,status=0,menubar=0,scrollbars=0,resizable=0,width=" + popupWidth + ",height=" + popupHeight + ",top=30,left=30')\"";
							}
							else
							{
								ytUrl = "<a href=\"JavaScript:setYTplayer" + i + "('" + ytUrl + youTubeOptions + "'," + vcounter + ",0);\"";
							}
							
							if (_ShowThumbnails && ! plCards)
							{
								if (SPVersion >= 15)
									playlist += "<div class=AEYTthumbnail2 style='padding-top:2px;width:" + _ThumbnailWidth+ "px'>";
								else
									playlist += "<div class=AEYTthumbnail2 style='border:1px solid silver;padding:4px;width:" + _ThumbnailWidth+ "px'>";
								
								playlist += ytUrl + ">";

								playlist += "<img src='" + posterFile + "' width=" + _ThumbnailWidth + " border=0 title='" + playVideo + "' /></a>";

								playlist += "</div>";
							playlist = playlist + "</td>";
							if (videoThumbnailOnTop)
								playlist += "</tr><tr class=AEYTplaylistrow>";

							playlist = playlist + "<td style='width:17px;padding-top:5px' width=2% class=AEYTbutton style='" + plStyle + "' valign=top>";
			}
							if (! plCards)
							{
								// "[pad]" is a marker in the item cell style. The group-by code in
								// list mode rewrites it once the following group is known.
								playlist += ytUrl + ">" + plButton + "</a></td><td width=" + plThumbnailWidth + "% class=AEYTitem style='[pad]" + plStyle + "' valign=top>" + ytUrl;
							}
							
							// Truncate Playlist Description
					if (nbrWords > 0)
					{
						string ytDescription2 = ytDescription.Replace("&nbsp;", " ");
						ytDescription2 = Regex.Replace(ytDescription2, "<[^>]*>", string.Empty);
						string[] words = ytDescription2.Split(' ');
						if (words.Length > nbrWords)
						{
							ytDescription = "";
							for (int w = 0; w < nbrWords; w ++)
							{
								ytDescription += words[w];
								if (w < nbrWords-1) ytDescription += " ";
							}
							ytDescription += "&hellip;";
						}
					}
							
					if (plCards)
					{
						string card = pt;
						card = card.Replace("{preview}", posterFile);
						card = card.Replace("{title}", ytTitle);
						// Substring(3) removes the leading "<a ", so {url} receives only the
						// anchor's attributes.
						card = card.Replace("{url}", ytUrl.Substring(3));
						card = card.Replace("{description}", ytDescription);
						card = card.Replace("{date}", ytDate);
						
						playlist += card;
					}
							else if (_ShowTitle || _ShowDescription)
					{
						// Title and description go inside the open anchor. Otherwise the
						// description becomes the anchor's title tooltip.
						playlist = playlist + ">" + ytTitle + "</a>";
						if (_ShowDescription) playlist = playlist + "<br />" + ytDescription;
						playlist += "</td></tr>";
					}
							else
							{
						playlist = playlist + " title=\"" + ytDescription + "\">" + ytTitle + "</a></td></tr>";
							}
				}
				else if (randomCounter == -1 || vCnt == randomCounter)
				{
					break;
				}
				
							vCnt ++;
				
				// vCnt has already been incremented, so the playlist stops after exactly
				// _NbrVideos entries.
				if (_ShowPlaylist && (vCnt >= _NbrVideos))
				{
							break;
				}
				
						}	// end foreach
						if (! plCards) playlist += "</table>";
						if (ptDrillDown) playlist += "</div>";

					}
				catch (Exception ex)
					{
					// The error is written straight to the writer and the method returns, so
					// outputHtml, the CSS and the license message are not written.
					writer.Write("Unable to load YouTube RSS feed:" + HttpUtility.HtmlEncode(myRSSFeed) + "<br>" + HttpUtility.HtmlEncode(ex.Message));
					
					if (trace) writer.Write("<ul style='font:8pt Consolas;color:black;background-color:#ffffcc;padding-left:1.5em'>" + dmp + "</ul>");
					
					return;
					}
				}

				else if (connectionMode == 0)
				{
				
				// SharePoint list mode, used when neither a connected row nor a feed supplied the
				// video.
				SPSite objSite = null;
				SPWeb objWeb = null;
				bool sharedSite = false;

				//  look-up Sharepoint List
					
				try
				{
					// An absolute URL opens a new SPSite (sharedSite). A relative name opens a
					// sub-web of the current site. An empty name uses the context web, which
					// finally leaves undisposed because _SiteName is empty.
					if (!string.IsNullOrEmpty(_SiteName))
					{

						if (_SiteName.StartsWith("http"))
						{
							sharedSite = true;
							objSite = new SPSite(_SiteName);
							objWeb = objSite.OpenWeb();
						}
						else
						{
							objSite = SPContext.Current.Site;
							objWeb = objSite.OpenWeb(_SiteName);
						}
					}
					else
					{
						objWeb = SPContext.Current.Web;
					}

					if (! string.IsNullOrEmpty(myListName))
					{
							
						SPList objList = null;
						SPListItemCollection listItems = null;
						
					try
					{
					
					//	check for Sharepoint Folder
					
						string[] lname = myListName.Split('/');
						objList = objWeb.Lists[lname[0]];
						if (! string.IsNullOrEmpty(myViewName) && ! myListName.Contains("/"))
						{
						
							// load items of specific list view
							
						try
						{
							SPView listView = objList.Views[myViewName];
							listItems  = objList.GetItems(listView);
						}
						catch
						{
							outputHtml += "Sharepoint List View not found:" + HttpUtility.HtmlEncode(myViewName);
							// On a missing view, output is written at once and the method returns.
							// The finally block still disposes any web and site opened here.
							WriteOutput(writer, licenseMsg);
							return;
						}
						}
						else if (myListName.Contains("/"))
						{ 
							// load items of specific netX/M-Files folder
						
						try
						{
							if (trace) dmp += "<li>Folder=" + myListName;
						
						SPFolder fld = null;

					// When the site name is "/", the list's folders are searched
					// case-insensitively for the second path segment and the matching index is
					// used. Otherwise the whole "List/Folder" path is resolved against the web.
					if (_SiteName == "/")
					{
						int k2 = 0;
						bool found = false;
						foreach (SPListItem lifld in objList.Folders)
						{
						if (lifld.Name.ToLower() == lname[1].ToLower()) 
							{
							found = true;
							break;
							}
						k2 ++;
						}
						if (found) fld = objList.Folders[k2].Folder;
					}
					else
					{
						fld = objWeb.GetFolder(myListName);
					}
					
						SPQuery query = null;

					if (! string.IsNullOrEmpty(myViewName))
						{
							SPView v1 = objList.Views[myViewName];
							query = new SPQuery(v1);
						}
						else
						{
							query = new SPQuery();
						}
						
						
						query.Folder = fld;
						
							if (trace) dmp += "<li>List=" + lname[0];
						
							listItems = objList.GetItems(query);
							}
						catch (Exception ex)
						{
							outputHtml += "<br>Folder " + HttpUtility.HtmlEncode(myListName) + ":" + HttpUtility.HtmlEncode(ex.Message);
						}
						}
						else
						{
							// load all items of list
							listItems = objList.Items;
						}
						
				int ml = (int) objList.BaseTemplate;

				if (trace) dmp += "<li>ListType=" + ml;

							bool linksList = false;
							// BaseTemplate 103 is SPListTemplateType.Links. Link items get their
							// title and description from the URL and Comments fields.
							if (ml == 103) linksList = true;
							
							string listID		= objList.ID.ToString();
							string internaltitle = objList.Fields[SPBuiltInFieldId.Title].InternalName;
							if (trace) dmp += "<li>Title Internal Name=" + internaltitle;

				string internalDescription = "Description";
				
				// Multi-Language support of Title & Description column
				

				
				string transTitle			= "Title_" + loc;
				string transDescription = "Description_" + loc;
				
				bool clickField = objList.Fields.ContainsField("Clicks");
				bool colExists		= false;
				bool colExists2	= false;
				try
				{
					colExists		= objList.Fields.ContainsField(transTitle);
					colExists2	= objList.Fields.ContainsField(transDescription);
				}
				catch (Exception ex)
				{
					if (trace) dmp += "<li>Local Title/Description Error: " + ex.Message;
				}
// Single-video mode, for a movie name without a playlist. A numeric name matches the item ID, for
// example "12" matches item 12 and reads urlColumn up to its first comma. Any other name is
// compared case-insensitively with the last FileRef segment, and that item's own URL is used.
if (! string.IsNullOrEmpty(myMovieName) && ! _ShowPlaylist)
{
// use specific video only
string qID="";
movieURL="";
if (trace) dmp += "<li>Single Item=" + myMovieName;

					foreach (SPListItem iitem in listItems)
					{
						int itemID;
						bool isID = Int32.TryParse(myMovieName, out itemID);
						if (isID)
						{
							qID = iitem["ID"].ToString();
						}
						else
						{
							qID = iitem["FileRef"].ToString();
						int p = qID.LastIndexOf("/");
						if (p > 0) qID = qID.Substring(p+1);
						}
						if (qID.ToLower() == myMovieName.ToLower())
						{
						if (isID)
						{
								movieURL = iitem[urlColumn].ToString();
								int urlComma = movieURL.IndexOf(",");
								if (urlComma >= 0) movieURL = movieURL.Substring(0, urlComma);
						}
						else
						{
							movieURL = iitem["FileRef"].ToString();
							if (sharedSite) movieURL = iitem["EncodedAbsUrl"].ToString();
						}
							if (_ShowTitle)
							{

							try
							{
								if (objList.Fields.ContainsField(internaltitle))
								{
									if (iitem[internaltitle] != null) movieTitle = iitem[internaltitle].ToString();
								}
								else
								{
									movieTitle = iitem["FileRef"].ToString();
									int p = movieTitle.LastIndexOf("/");
									if (p > 0) movieTitle = movieTitle.Substring(p+1);
								}
							}
							catch (Exception ex)
							{
								outputHtml += "<br>Title Field Error:" + ex.Message;
							}
							}

							if (_ShowDescription)
							{
							try
							{
								if (objList.Fields.ContainsField(internalDescription))
									if (iitem[internalDescription] != null) movieDescription = iitem[internalDescription].ToString();
							}
							catch (Exception ex)
							{
								outputHtml += "<br>Description Field Error:" + ex.Message;
							}
							}
							break;
						}
					}
					if (movieURL == "") outputHtml += "The specified Media file could not be found in the Sharepoint List!";
}
						// check if playlist is to be displayed
						else if (listItems.Count > 0)
						{
						
							
						if (_ShowPlaylist)
						{
							
							// With a default movie or "top", movieURL is cleared so only the
							// matching item sets it. Without either, autoplay is turned off.
							bool showTopVideo = (! string.IsNullOrEmpty(myMovieName)) || topVideo;
								if (showTopVideo) movieURL = "";
							string fname = "";

							if (! showTopVideo && ! topVideo) autoPlay = "false";
							string ytDesc = "";
							string plGroup = "";
							DateTime spnow = SPUtility.GetServerNow(objWeb);
					// The web's server time is converted to its regional time zone and used as
					// "now" for the card date deltas.
					DateTime plDate2 = objWeb.RegionalSettings.TimeZone.UTCToLocalTime(spnow);

							int randomCounter = -1;
							if (_ShowRandomEntry)
							{
								Random randomNumber = new Random(DateTime.Now.Millisecond);
								randomCounter = randomNumber.Next(listItems.Count);
								if (trace) dmp += "<li>Random Entry=" + randomCounter;
							}

							try
							{

								foreach (SPListItem liitem in listItems)
								{
									
									// Folder items are skipped, so they never reach the arrays or
									// the counter.
									if (liitem.Folder == null)	// not subfolder
									{
										fname = liitem["FileRef"].ToString();
									if (trace) dmp += "<hr>Filename=" + fname;
										
										int p = fname.LastIndexOf("/");
										if (p > 0) fname = fname.Substring(p+1);

										string recordID = fname;
										ytDesc = "";

										try
										{
											bool transColExists = false;
											if (colExists)
											{
												if (liitem[transTitle] != null)
												{
													fname = liitem[transTitle].ToString();

													// Lookup values of the form "1;#Text" are reduced to
													// "Text".
													if (fname.Contains(";#"))
													{
														p = fname.IndexOf(";#");
														fname = fname.Substring(p+2);
													}

													transColExists = true;
												}
												if (trace) dmp += "<li>DisplayName=" + fname;
											}
											if (objList.Fields.ContainsField(internaltitle) && ! transColExists)
											{
												if (liitem[internaltitle] != null)
												{
													fname = liitem[internaltitle].ToString();
												}
												if (trace) dmp += "<li>DisplayName=" + fname;
											}
											
											if (linksList && fname.Contains("_.000") && objList.Fields.ContainsField(urlColumn))
											{
												string ut = liitem[urlColumn].ToString();
												if (! string.IsNullOrEmpty(ut))
												{
													p = ut.IndexOf(",");
													if (p >= 0) fname = ut.Substring(p+1);
												}
											}
										}
										catch (Exception ex)
										{
											outputHtml += "<br>Playlist Error " + internaltitle + " column:" + ex.Message;
										}

										if (objList.Fields.ContainsField(internalDescription))
										{
											bool transDescExists = false;
											
											try
											{
												if (colExists2)
												{
													if (trace) dmp += "<li>Local Description=" + transDescription;

													if (liitem[transDescription] != null)
													{
														ytDesc = liitem[transDescription].ToString();
														if (trace) outputHtml += "/" + ytDesc;
														transDescExists = true;
													}
												}
												if (! transDescExists)
												{
													if (liitem[internalDescription] != null)
													{
														ytDesc = liitem[internalDescription].ToString();
														if (trace) dmp += "<li>Description=" + ytDesc;
													}
												}
											}
											catch (Exception ex)
											{
												outputHtml += "<br>Playlist Error Description column:" + ex.Message;
											}
										}
										else if (linksList)
										{
											try
											{
												if (liitem["Comments"] != null) ytDesc = liitem["Comments"].ToString();
											}
											catch (Exception ex)
											{
												outputHtml += "<br>Playlist Error Comments column:" + ex.Message;
											}
										}
													// multiline description: fix cr/lf
											string description = ytDesc.Replace("\r\n", "<br>");
											description = description.Replace("\r", "<br>");
											description = description.Replace("\n", "<br>");
											description = description.Replace("'", "&rsquo;");

										// With a connected field value, items whose title and
										// description both lack it (case-insensitive) are skipped
										// before they reach the arrays.
										if (!string.IsNullOrEmpty(myConnField))
											{
												if (trace) dmp += "<li>Filter=" + myConnField;
												if (! fname.ToLower().Contains(myConnField.ToLower()) && ! ytDesc.ToLower().Contains(myConnField.ToLower()) )
												{
													continue;
												}
											}
										cl_arrTitles.Add (fname);
										cl_arrCaptions.Add (description);
											
										// The "new" icon is added after the title was stored in
										// the caption arrays, so script captions never contain the
										// icon markup. Items modified less than four days ago get
										// the icon.
										DateTime fdModified = System.DateTime.Today;
										if (objList.Fields.ContainsField("Modified"))
										{
											try
											{
												if (liitem["Modified"] != null)
												{
												fdModified = (DateTime) liitem["Modified"];
												TimeSpan age = DateTime.Now.Subtract(fdModified);
												if (age.Days < 4) fname = fname + "&nbsp;" + imgNew;
												}
											}
											catch (Exception ex)
											{
												outputHtml += "<br>Playlist Error Modified column:" + ex.Message;
											}
										}
										string itemURL = liitem["FileRef"].ToString();
										bool urlFromColumn = false;
										if ((string.IsNullOrEmpty(itemURL) || itemURL.EndsWith(".000")) && objList.Fields.ContainsField(urlColumn))
										{
											urlFromColumn = true;
											if (liitem[urlColumn] != null)
											{
												itemURL = liitem[urlColumn].ToString();

													// Issue #204: support iframe embed code of YouTube URL
												if (itemURL.StartsWith("<iframe"))
												{
													if (trace) dmp += "<li>IFRAME found..";
													p = itemURL.IndexOf("src=");
													if (p > 0)
													{
														itemURL = itemURL.Substring(p + 5);
														p = itemURL.IndexOf("\"");
														if (p > 0)
														{
														itemURL = itemURL.Substring(0, p);
															itemURL = itemURL.Replace("/embed/", "/watch?v=");
													p = itemURL.IndexOf("www.");
													if (p >= 0) itemURL = "http://" + itemURL.Substring(p);

														if (trace) dmp += "<li>EmbedCode=" + itemURL;
														}
													}
												}
												else
												{
													p = itemURL.IndexOf(",");
													if (p >= 0) itemURL = itemURL.Substring(0, p);
												}
											}
										}
										if (! urlFromColumn && sharedSite) itemURL = liitem["EncodedAbsUrl"].ToString();
										if (useSSL) itemURL = itemURL.Replace("http://", "https://");
										if (trace) dmp += "<li>....." + showTopVideo + "/" + recordID + "/" + myMovieName + "/" + vcounter + "/" + topVideo;
										// The item whose file name equals the movie name becomes
										// the default video, or the first YouTube item when "top"
										// is set. With random selection, the item at the drawn
										// index is used.
										if (showTopVideo && (recordID.ToLower() == myMovieName.ToLower() || (vcounter == 0 && topVideo)))
										{
											movieURL = itemURL;
											if (trace) dmp += "<li>Setting default video=" + movieURL;
										}
										else if (_ShowRandomEntry && vcounter == randomCounter)
										{
											movieURL = itemURL;
											if (trace) dmp += "<li>Setting default video=" + movieURL;
										}

										// A header row is added whenever the group column value
										// changes. The previous item's pending "[pad]" becomes
										// bottom padding, which separates the groups; otherwise
										// the marker is removed. The header spans 3 columns with
										// thumbnails, or 2 without.
										if (! string.IsNullOrEmpty(ptGroupBy))
										{
											string sdgrp = "";
											int setSpan = 2;
											if (_ShowThumbnails) setSpan = 3;
											if (liitem[ptGroupBy] != null)
											{
												sdgrp = liitem[ptGroupBy].ToString();
												if (sdgrp != plGroup)
												{
													playlist = playlist.Replace("[pad]", "padding-bottom:12px;");
													plGroup = sdgrp;
													playlist += "<tr";
													if (vcounter > 0) playlist += " style='border-top:1px solid gray'";
													playlist += "><td colspan=" + setSpan + " class=AEYTitem style='padding-bottom:5px;" + plStyle + "' valign=top><strong>" + sdgrp + "</strong></td></tr>";
						}
												else
												{
													playlist = playlist.Replace("[pad]", "");
											}
										}
										}
												
													// YouTube?
										itemURL = itemURL.Replace("'", "\\'");

												// YouTube specific
										if (itemURL.IndexOf("www.youtube.com") > 0 || itemURL.IndexOf("//youtu.be/") > 0)
										{
											
											int plThumbnailWidth = 90;
											if (! plCards)
											{
												if (videoThumbnailOnTop)
												{
													playlist = playlist + "<tr class=AEYTthumbnailrow><td width=100% colspan=2 class=AEYTthumbnail style='" + plStyle + "' valign=top>";
													plThumbnailWidth = 98;
												}
												else
													playlist = playlist + "<tr class=AEYTplaylistrow><td width=8% class=AEYTthumbnail style='" + plStyle + "' valign=top>";
											}
											
											string urlVideoID = "";

											itemURL = itemURL.Replace("//youtu.be/", "//www.youtube.com/embed/");
											itemURL = itemURL.Replace("/watch?v=", "/v/");

												//	YouTube URL format: http://www.youtube.com/v/Cs0giqYMDws?version=3
												// 	Embed URL: https://www.youtube.com/embed/RXYuceL8cnc
											
											int q = itemURL.IndexOf("/v/");
											if (q > 0)
											{
												urlVideoID = itemURL.Substring(q+3);
												q = urlVideoID.IndexOf("?");
												if (q > 0) urlVideoID = urlVideoID.Substring(0, q);
											}
											else
											{
											q = itemURL.IndexOf("/embed/");
											if (q > 0)
											{
												urlVideoID = itemURL.Substring(q+7);
												q = urlVideoID.IndexOf("/");
												if (q > 0) urlVideoID = urlVideoID.Substring(0, q);
											}
											}
											
											if (SPVersion >= 14)
												itemURL = itemURL.Replace("/v/", "/embed/");
						
											if (! itemURL.Contains("?version=3") && ! itemURL.Contains("&version=3"))
											{
												q = itemURL.IndexOf("&");
												if (q > 0) itemURL = itemURL.Insert(q, "&version=3");
												else itemURL += "?version=3";
											}

													if (_PopupPlayer)
													{
													// Popup mode with autoplay adds "&autoplay=1" to the
													// shared options field only once, because of the
													// Contains check.
													if (_AutoPlay && ! youTubeOptions.Contains("&autoplay=1")) youTubeOptions += "&autoplay=1";

												if (SPVersion >= 14)
												itemURL = "<a onclick=\"javascript:function showVideoDialog(){SP.UI.ModalDialog.showModalDialog({url:'" + itemURL + youTubeOptions + "', title:'Video'" + popupOptions + "})}showVideoDialog();\" href='#'";
													else
													itemURL = "<a href='javascript:' onClick=\"javascript:window.open('" + itemURL + youTubeOptions + "','video','toolbar=0,location=0,directories=0,status=0,menubar=0,scrollbars=0,resizable=0,width=" + popupWidth + ",height=" + popupHeight + ",top=30,left=30')\"";
													}
													else
													{
													// Looping a single embedded video needs the video's
													// own id as the playlist parameter.
													if (_LoopVideo) itemURL += "&loop=1&playlist=" + urlVideoID;
												// The third argument passes the list item ID to
												// setYTplayerN for click tracking.
												itemURL = "<a href=\"JavaScript:setYTplayer" + i + "('" + itemURL + "'," + vcounter + "," + liitem.ID + ");\"";
													}
											mediaFound = true;
											
											// thumbnail url format:
											// https://img.youtube.com/vi/<insert-youtube-video-id-here>/2.jpg
											string mediaThumb = "https://img.youtube.com/vi/" + urlVideoID + "/2.jpg";

													if (_ShowThumbnails && ! plCards)
													{
														if (SPVersion >= 15)
															playlist += "<div class=AEYTthumbnail2 style='padding-top:2px;width:" + _ThumbnailWidth+ "px'>";
														else
													playlist += "<div class=AEYTthumbnail2 style='border:1px solid silver;padding:4px;width:" + _ThumbnailWidth+ "px'>";
											
														playlist += itemURL + ">";
											
														playlist += "<img src='" + mediaThumb + "' width=" + _ThumbnailWidth + " border=0 title='" + playVideo + "' /></a>";

														playlist += "</div>";
													playlist = playlist + "</td>";
													    if (videoThumbnailOnTop)
														playlist += "</tr><tr class=AEYTplaylistrow>";
													playlist = playlist + "<td style='width:17px;padding-top:4px' width=2% class=AEYTbutton style='" + plStyle + "' valign=top>";
													}
													if (! plCards)
													{
														playlist += itemURL + ">" + plButton + "</a></td><td width=" + plThumbnailWidth + "% class=AEYTitem style='[pad]" + plStyle + "' valign=top>" + itemURL;
													}
													if (plCards)
													{
													string card = pt;
													if (_PopupPlayer)
													{
														// In popup mode the card preview is wrapped in the
														// popup anchor. Otherwise the whole card content is
														// already inside the {url} anchor.
														card = card.Replace("{preview}", itemURL + "><img src='" + mediaThumb + "' width=" + _ThumbnailWidth + " border=0 title='" + playVideo + "' /></a>");
													}
													else
													{
														card = card.Replace("{preview}", "<img src='" + mediaThumb + "' width=" + _ThumbnailWidth + " border=0 />");
													}
													card = card.Replace("{title}", fname);
													card = card.Replace("{url}", itemURL.Substring(3));
													card = card.Replace("{description}", ytDesc);

													if (showTimeDelta)
													{
													string dtDate = SPUtility.TimeDeltaAsString(fdModified, plDate2);
													// A "No Date" delta is shown as "Today".
													if (dtDate == "No Date") dtDate = "Today";
													card = card.Replace("{date}", dtDate);
											}
													else
													{
														card = card.Replace("{date}", string.Format("{0:D}", fdModified));
													}

													if (card.Contains("{likes}"))
													{
														if (_ShowLikes)
														{
														linkID ++;
														// linkID is incremented before each like button, so
														// count and button element IDs are unique within
														// this instance's range.
														card = card.Replace("{likes}", "&nbsp;&nbsp;&nbsp;<span ID='LikeCount" + linkID + "' class='likecount'></span><span onclick='event.stopPropagation();'><a title='like/unlike' href='#' onclick='AELikePage(" + linkID + ",\"" + objWeb.Url + "\",\"" + listID + "\"," + liitem.ID + ")' ID='LikeButton" + linkID + "' class='LikeButton'></a></span>");
														}
														else
														{
															card = card.Replace("{likes}", "");
														}
													}
						
													playlist += card;
												}
												else if (! string.IsNullOrEmpty(pt))
												{
													// Each list field whose display title appears as
													// "{Title}" in the template is replaced by its
													// value. "[short]" shows dates only; "[verbose]"
													// shows a relative age.
													playlist = playlist + ">" + fname + "</a><br />";

													string ptx = pt;
													int plVerboseLevel = 1;
													if (ptx.Contains("[short]"))
													{
														plVerboseLevel = 2;
														ptx = ptx.Replace("[short]", "");
													}
													if (ptx.Contains("[verbose]"))
													{
														plVerboseLevel = 3;
														ptx = ptx.Replace("[verbose]", "");
													}					
													foreach (SPField xfield in objList.Fields)
													{
														try
														{
															if (trace) dmp += "<li>" + xfield.InternalName + "/" + xfield.Title + "/" + xfield.FieldValueType;
															string fl = xfield.Title;
															if (ptx.Contains("{" + fl + "}")) 
															{
																string vx = "";
																if (fl == "Description")
																{
																	try
																	{
																		bool transColExists = false;
																		if (colExists2 && (liitem[transDescription] != null))
																		{
																			vx = liitem[transDescription].ToString();
																			transColExists = true;
																		}
																		if (! transColExists && (liitem[internalDescription] != null))
																		{
																			vx = liitem[internalDescription].ToString();
																		}
																	}
																	catch (Exception ex)
																	{
																		outputHtml += "<br>Playlist Template Error Description column:" + ex.Message;
																	}
																}
																else if (liitem[fl] != null) 
																{
																	vx = liitem[fl].ToString();
																	DateTime tpl_Date;

																	// Any value that parses as a date is reformatted,
																	// not only the Created and Modified columns.
																	bool isDate = DateTime.TryParse(vx, out tpl_Date);
																	if (fl == "Created" || fl == "Modified" || isDate)
																	{
																		if (plVerboseLevel == 3)
																			vx = SPUtility.TimeDeltaAsString(tpl_Date, System.DateTime.Now);
																		else if (plVerboseLevel == 2)
																			vx = tpl_Date.ToShortDateString();
																		else
																			vx = tpl_Date.ToShortDateString() + " " + tpl_Date.ToShortTimeString();
																	}
																}
																else if (fl == "Clicks") vx = "0";
																if (vx.StartsWith("http") && vx.Contains(", http"))
																{
																	int a = vx.IndexOf(", http");
																	if (a >= 0) vx = vx.Substring(0, a);
																}
																int sep = vx.IndexOf(";#");
																if (sep > 0) vx = vx.Substring(sep+2);
																sep = vx.IndexOf("|");
																if (sep > 0) vx = vx.Substring(0, sep);
																ptx = ptx.Replace("{" + fl + "}", vx);
															}
														}
														catch (Exception ex)
														{
															outputHtml += "<br>Template Field error '" + xfield.Title + "': " + ex.Message;
														}
													}
													playlist = playlist + ptx + "</td></tr>";
												}
												else if (_ShowTitle || _ShowDescription || _ShowLikes)
												{
													playlist += ">";
													playlist = playlist + fname + "</a>";

													if (_ShowDescription)
														playlist = playlist + "<br />" + ytDesc;

													if (_ShowLikes)
													{
													linkID ++;
													playlist += "<p class=AEYTlikes style='font-size:12px;width:100%;text-align:right'><span ID='LikeCount" + linkID + "' class='likecount'></span><span onclick='event.stopPropagation();'><a title='like/unlike' href='#' onclick='AELikePage(" + linkID + ",\"" + objWeb.Url + "\",\"" + listID + "\"," + liitem.ID + ")' ID='LikeButton" + linkID + "' class='LikeButton'></a></span><p>";
														}

													playlist += "</td></tr>";
												}
												else
												{
													playlist = playlist + " title=\"" + ytDesc + "\">" + fname + "</a></td></tr>";
												}
											}
											vcounter ++;

											// Random mode scans the full list so the drawn index
											// can be reached. Otherwise the loop stops at
											// _NbrVideos YouTube items.
											if (! _ShowRandomEntry && (vcounter >= _NbrVideos))
											{
												break;
											}
										}
									}	// end foreach
										if (! plCards) playlist += "</table>";
										if (ptDrillDown) playlist += "</div>";
									} 
									catch (Exception ex)
									{
										// On error the table is closed so the markup after it
										// stays well formed.
										outputHtml += "<br>Playlist Access Error:" + ex.Message;
										playlist += "</table>";
									}
									
									if (! string.IsNullOrEmpty(myConnField) && vcounter == 0)
									{
										outputHtml += "No videos found.";
									}
									else if (showTopVideo && (movieURL == ""))
									{
										outputHtml += "Default Video not found:" + HttpUtility.HtmlEncode(myMovieName);
									}
								}
								else
								{
							// play random or top video

									int itemIndex = 0;
									// Without a playlist, item 0 is played, or a random index when
									// random selection is on.
									if (_ShowRandomEntry)
									{
										Random randomNumber = new Random(DateTime.Now.Millisecond);
										itemIndex = randomNumber.Next(listItems.Count);
									}

							SPListItem listItem = listItems[itemIndex];
							movieURL = listItem["FileRef"].ToString();
							if (trace) dmp += "<li>Top or Random=" + movieURL;

					if (objList.Fields.ContainsField(urlColumn))
					{
							try
							{
								// For the "Embed Code" column with a view, the value is read from
								// the item fetched by ID instead of from the view's item.
								if (urlColumn == "Embed Code" && ! string.IsNullOrEmpty(myViewName))
								{
									SPListItem baseItem = objList.GetItemById(listItem.ID);
									if (baseItem[urlColumn] != null) movieURL = baseItem[urlColumn].ToString();
									if (trace) dmp += "<li>BaseItem URL=" + movieURL.Replace("<", "[").Replace(">", "]");
								}
								else if (listItem[urlColumn] != null) movieURL = listItem[urlColumn].ToString();

								if (trace) dmp += "<li>fetching URL:" + movieURL.Replace("<", "[").Replace(">", "]");
					
								if (movieURL.StartsWith("<iframe"))
								{
									if (trace) dmp += "<li>IFRAME found..";
									int p = movieURL.IndexOf("src=");
									if (p > 0)
									{
										movieURL = movieURL.Substring(p + 5);

										if (trace) dmp += "<li>extracting URL:" + movieURL.Replace("<", "[").Replace(">", "]");

										// Single quotes are changed to double quotes so 'src'
										// values in either quote style end at the next double
										// quote.
										movieURL = movieURL.Replace("'","\"");
										p = movieURL.IndexOf("\"");
												if (p > 0)
												{
											movieURL = movieURL.Substring(0, p);
											movieURL = movieURL.Replace("/embed/", "/watch?v=");
												p = movieURL.IndexOf("www.");
												if (p >= 0) movieURL = "http://" + movieURL.Substring(p);
											if (trace) dmp += "<li>EmbedCode=" + movieURL;
												}
									}
								}
								else
								{
									int p = movieURL.IndexOf(",");
									if (p >= 0) movieURL = movieURL.Substring(0, p);
								}
							}
							catch (Exception ex)
							{
								outputHtml += "<br>URL Column Read Error:" + ex.Message;
							}
					}
					// Without a title value, the file name is used without its extension. For link
					// items the URL field's description is used instead.
					if (_ShowTitle)
					{
							try
							{
								if (listItem[internaltitle] != null)
									movieTitle = listItem[internaltitle].ToString();
								else
								{
									if (listItem["FileRef"] != null)
									{
										string fileName = listItem["FileRef"].ToString();
										int p = fileName.LastIndexOf("/");
										if (p > 0) fileName = fileName.Substring(p+1);
										if (linksList && fileName.Contains("_.000") && objList.Fields.ContainsField(urlColumn))
										{
											string ut = listItem[urlColumn].ToString();
											if (! string.IsNullOrEmpty(ut))
											{
												p = ut.IndexOf(",");
												if (p >= 0) movieTitle = ut.Substring(p+1);
											}
										}
										else
										{
											p = fileName.IndexOf(".");

											if (p >= 0)
												fileName = fileName.Substring(0, p);

											movieTitle = fileName;
										}
									}
									if (trace) dmp += "<li>Movie Title=" + movieTitle;
								}
							}
							catch { } 
					}
					if (_ShowDescription)
					{
							try
							{
								if (listItem[internalDescription] != null)
									movieDescription = listItem[internalDescription].ToString();
							}
							catch { }
					}
						}
	
				}
				else
				{
							outputHtml += "The specified Sharepoint List is empty!";
						}

						
					}
			catch
				{
					// Any exception from the list lookup above ends here as "List not found",
					// whatever its cause.
					outputHtml += HttpUtility.HtmlEncode(myListName) + ":Sharepoint List not found!";
				}
					}
					else if (string.IsNullOrEmpty(movieURL))
						outputHtml += "No Sharepoint List defined!";
				else if (_ShowTitle || _ShowDescription)
					{
				string movieID = "";
						int p = movieURL.LastIndexOf("/");
						if (p > 0)
						{
							movieID = movieURL.Substring(p+1);

							string fldDesc = "";
					string cachename = "AEYTvideo" + movieID;
					try
					{
						if (trace) dmp += "<li>try getting metadata from cache";

						fldDesc = (string) HttpContext.Current.Cache[cachename];
					}
					catch (Exception ex)
					{
						writer.Write("<br>Cache Fetch Error:" + ex.Message);
					}
					// The data is fetched again when it is not cached or cacheDuration is 0. It is
					// cached under "AEYTvideo" plus the ID for cacheDuration minutes.
					if (fldDesc == null || cacheDuration == 0)
					{

								// load once
								if (trace) dmp += "<li>getting metadata from Youtube";

								string YT_API_Key = "YOUR_YOUTUBE_API_KEY";
								string yt_API2 = "https://www.googleapis.com/youtube/v3/videos?part=snippet&id=" + movieID + "&fields=items/snippet/title,items/snippet/description&key=" + YT_API_Key;

							try
							{
								HttpWebRequest req = (HttpWebRequest) WebRequest.Create(yt_API2);
								req.UserAgent = "AEYTReader";
								using (System.Net.WebResponse resp = req.GetResponse())
								using (System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream()))
								{
									fldDesc = sr.ReadToEnd();
								}
					
								if (cacheDuration > 0)
								{
								try
								{
									if (trace) dmp += "<li>adding metadata to cache..";
									HttpContext.Current.Cache.Add(cachename, fldDesc, null, DateTime.Now.AddMinutes(cacheDuration), System.Web.Caching.Cache.NoSlidingExpiration,CacheItemPriority.Normal, null);
								}
								catch (Exception ex)
								{
									writer.Write("<br>Cache Add Error:" + ex.Message);
								}
								}
							}
							catch (Exception ex)
							{
								outputHtml += "<li>Metadata Read Error:" + ex.Message;
								if (trace) dmp += "<li>" + ex.StackTrace;
							}
					}
							
									// parse for title & description
							if (! string.IsNullOrEmpty(fldDesc))
							{
								if (trace) dmp += "<li>processing metadata";
								// Escaped quotes become apostrophes so the next raw quote ends the
								// value. Offset 10 skips "title": plus a space and a quote, and
								// offset 16 does the same for "description". So '"title": "Clip"'
								// yields "Clip". Only the first occurrence of each is read.
								string nq = "\\\"";
								fldDesc = fldDesc.Replace(nq, "'");

								p = fldDesc.IndexOf("\"title\":");
									if (p > 0)
									{
										int p2 = fldDesc.IndexOf("\"", p+10);
										if (p2 > 0) movieTitle = fldDesc.Substring(p+10, p2-p-10);
									}
								p = fldDesc.IndexOf("\"description\":");
									if (p > 0)
									{
										int p2 = fldDesc.IndexOf("\"", p+16);
										if (p2 > 0) movieDescription = fldDesc.Substring(p+16, p2-p-16);
										movieDescription = movieDescription.Replace("\\r\\n", "<br>");
									}
							}
						}
					}
				}
			catch
				{
					outputHtml += "<br>Site not found:" + HttpUtility.HtmlEncode(_SiteName);
				}
			finally
				{
					// Only webs and sites opened here are disposed. The context web used for an
					// empty site name is left alone.
					if (!string.IsNullOrEmpty(_SiteName))
					{
						if (objWeb != null) objWeb.Dispose();
						if (sharedSite && objSite != null) objSite.Dispose();
					}
				}
			}	// end list look-up

			// check if ChromeType is to be applied
			
			bool chrome = (this.ChromeType != System.Web.UI.WebControls.WebParts.PartChromeType.None) && (this.ChromeType != System.Web.UI.WebControls.WebParts.PartChromeType.BorderOnly);
			
			// check for Web Part Popup Link
			string showPopup = "";
			string showWin = "";
			string showURL = _ShowPopup;
			
			if (!string.IsNullOrEmpty(showURL))
			{
				if (showURL.Contains("/"))
				{
					int k = showURL.IndexOf("/");
					showPopup = showURL.Substring(k+1);
					showURL = showURL.Substring(0,k);

				}
				if (! showURL.StartsWith("!"))
				{
					string wPath = Microsoft.SharePoint.SPContext.Current.Web.Url;
					if (trace) dmp += "<li>Web path=" + wPath;

					// Unless the caption starts with "!", the popup points to a layouts page with
					// the movie URL appended to "movie=".
					showWin = wPath + "/_layouts/ValroLor/AEVideo.aspx?movie=";
				}
			}
			

			
// Inline playlist script. It defines the optional TitN/CapN arrays and the setCaptionN,
// setPopupLinkN and setYTplayerN functions, all named with the instance number.
if (_ShowPlaylist && ! _PopupPlayer)
{
	outputHtml += "<script type=\"text/javascript\">\n";

	// generate JavaScript variables

	bool cl_JavaScriptArrays = (ptDisplay > 0 || showCaption) && _ShowDescription && ! joinPlaylist;

	if (cl_JavaScriptArrays)
	{
		outputHtml += "  var Tit" + i + " = new Array();\n";

		for (int n = 0; n < vcounter; n ++)
			outputHtml += "  Tit" + i + "[" + n + "] = '" + HttpUtility.JavaScriptStringEncode((string) cl_arrTitles[n]) + "'\n";

		outputHtml += "  var Cap" + i + " = new Array();\n";

		for (int n = 0; n < vcounter; n ++)
			outputHtml += "  Cap" + i + "[" + n + "] = '" + HttpUtility.JavaScriptStringEncode((string) cl_arrCaptions[n]) + "'\n";
	}

	outputHtml += "function setCaption" + i + "(j) {\n";
	if (cl_JavaScriptArrays)
	{
		outputHtml += "    document.getElementById('AEMPCaption" + i + "').innerHTML = '<span class=AEYTtitle style=\"font-size:15px\">' + Tit" + i + "[j] + '</span><br>' + Cap" + i + "[j];\n";
	}
	outputHtml += "}\n";
	outputHtml += "function setPopupLink" + i + "(file) {\n";
	if (! string.IsNullOrEmpty(showURL))
	{
		if (showURL.StartsWith("!"))
		{
			outputHtml += "document.getElementById('AEYTlink').href = file;\n";
		}
		else
		{
			// Rewrites the URL inside the popup link's window.open call. pp+13 keeps
			// "window.open(" and its quote, and everything from "','video" on is kept.
			outputHtml += "var inner = document.getElementById('AEYTpopup').innerHTML;\n";
			outputHtml += "var pp = inner.indexOf('window.open');\n";
			outputHtml += "var qq = inner.indexOf(\"','video\");\n";
			outputHtml += "var ss = inner.substr(0,pp+13) + '" + showWin + "' + file + inner.substr(qq);\n";
			outputHtml += "document.getElementById('AEYTpopup').innerHTML = ss;\n";
		}
	}
	outputHtml += "}\n";

	// Every playlist selection autoplays, followed by the configured YouTube options.
	string autoplayParm = "&autoplay=1" + youTubeOptions;

	string layoutPath = "/_layouts";
	if (SPVersion >= 15) layoutPath = "/_layouts/15";
	
	// The click-tracking URL carries the list name and, for a relative site, the site name.
	// clicksEnabled posts to it with the item ID.
	string clickURL = Microsoft.SharePoint.SPContext.Current.Web.Url + layoutPath + "/ValroLor/AEClicks.aspx?IsDlg=1&List=" + HttpUtility.UrlEncode(myListName);
	if (!string.IsNullOrEmpty(_SiteName) && ! _SiteName.StartsWith("http")) clickURL += "&Site=" + HttpUtility.UrlEncode(_SiteName);
	
	outputHtml += "function setYTplayer" + i + "(file,id,itemid) {\n";
	if (clicksEnabled) outputHtml += "  $.post('" + HttpUtility.JavaScriptStringEncode(clickURL) + "&item=' + itemid);\n";
	
	// Version 14 and later swaps the iframe src; older versions set the object's movie property.
	if (SPVersion >= 14)
			outputHtml += "  document.getElementById('" + PlayerName + "').src = file + '" + autoplayParm + "';\n";
	else
			outputHtml += "  document.getElementById('" + PlayerName + "').movie = file + '" + autoplayParm + "';\n";

	outputHtml += "  setPopupLink" + i + "(file);\n";
	outputHtml += "  setCaption" + i + "(id);\n";
	outputHtml += "}\n";

	outputHtml += "</script>\n";


}
			
			string PlayerWidth	= Convert.ToString(_PlayerWidth);
			string ContainerWidth	= _PlayerWidth + "px";
			if (_PlayerWidth == 0)
			{
				PlayerWidth = "100%";
				ContainerWidth = "100%";
			}
			if (! _PopupPlayer)
			{
			// The player is rendered when the main URL is a YouTube URL, or when the playlist
			// found at least one YouTube item.
			if ( (movieURL.IndexOf("www.youtube.com") > 0 || movieURL.IndexOf("//youtu.be/") > 0) || (_ShowPlaylist && mediaFound) )
			{

				// Display in Media Player
				
						if (useSSL) movieURL = movieURL.Replace("http:", "https:");
						string ytUrl		= movieURL.Replace("//youtu.be/", "//www.youtube.com/embed/");
						ytUrl		= ytUrl.Replace("/watch?v=", "/v/");

						//	YouTube URL format: http://www.youtube.com/v/Cs0giqYMDws?version=3
						//	Embed URL: 	https://www.youtube.com/embed/RXYuceL8cnc
						
						int p = ytUrl.IndexOf("/v/");
						string urlVideoID = "";
						if (p > 0) urlVideoID = ytUrl.Substring(p+3);
						
						if (! ytUrl.Contains("?version=3") && ! ytUrl.Contains("&version=3"))
						{
							p = ytUrl.IndexOf("&");
							if (p > 0) ytUrl = ytUrl.Insert(p, "&version=3");
							else if (movieURL != "") ytUrl += "?version=3";
						}

						if (SPVersion >= 14)
							ytUrl = ytUrl.Replace("/v/", "/embed/");

						if (autoPlay == "true" && movieURL != "")
						{
							ytUrl += "&autoplay=1";
						}

					if (_LoopVideo && movieURL != "")
					{
						ytUrl = ytUrl + "&loop=1&playlist=" + urlVideoID;
					}
						
					ytUrl += youTubeOptions;
					
					if (chrome) outputHtml += "<p style='margin-top:3px; line-height:3px; margin-bottom:0px'></p>";
					
					string imgDisplay = "";
					if (showCaption && _ShowDescription)
					{
						imgDisplay = ";float:left";
					}

					// A height of 0 gives a box whose bottom padding is 56.25% of its width
					// (9/16). A 640px-wide container therefore becomes 360px tall, and the
					// absolutely positioned iframe fills it.
					if (_PlayerHeight == 0)
					{
						outputHtml = outputHtml + "<div class=AEYTcontainer style='width:100%;height:0;padding-bottom:56.25%;background-color:black" + imgDisplay + "'>";
					}
					else
					{
						outputHtml += "<div class=AEYTcontainer style='width:" + ContainerWidth + "; height:" + _PlayerHeight + "px; background-color:black" + imgDisplay + "'>";
					}
					
					if (SPVersion >= 14 && useIframe)
					{
						if (_PlayerHeight == 0)
							outputHtml += "<iframe class=AEYTiframe id='" + PlayerName + "' width='100%' height='100%' src='" + HttpUtility.HtmlAttributeEncode(ytUrl) + "' frameborder='0' style='position:absolute;border:1px solid gray' allowtransparency='true' allowfullscreen></iframe>";
						else
							outputHtml += "<iframe class=AEYTiframe id='" + PlayerName + "' width='" + PlayerWidth + "' height='" + _PlayerHeight + "' src='" + HttpUtility.HtmlAttributeEncode(ytUrl) + "' frameborder='0' style='border:1px solid gray' allowtransparency='true' allowfullscreen></iframe>";
					}
					else
					{
						// The fallback object/embed pair adds "&hl=en&fs=1" to its source.
						outputHtml += "<object ID=\"" + PlayerName + "\" width=\"" + PlayerWidth +"\" height=\"" + _PlayerHeight + "\">";
						outputHtml += "<param name=\"movie\" value=\"" + HttpUtility.HtmlAttributeEncode(ytUrl + "&hl=en&fs=1") + "\"></param>";
						outputHtml += "<param name=\"allowFullScreen\" value=\"true\"></param>";
						outputHtml += "<embed name=\"" + PlayerName + "\" src=\"" + HttpUtility.HtmlAttributeEncode(ytUrl + "&hl=en&fs=1") + "\" type=\"application/x-shockwave-flash\" wmode=\"transparent\" allowscriptaccess=\"always\" width=\"" + PlayerWidth + "\" height=\"" + _PlayerHeight + "\" allowfullscreen=\"true\"></embed>";
						outputHtml += "</object>";
					}
					outputHtml += "</div>";
			}
			}
			
				// RSS mode
			if (showCaption && _ShowDescription)
				outputHtml += "<div id='AEMPCaption" + i + "' class=AEYTcaption style='float:left;height:" + (_PlayerHeight + 6) + "px;margin-left:9px;width:300px'></div>";

			
			if (movieURL != "" || _ShowPlaylist)
			{
			
			if (trace) dmp += "<li>movieURL=" + movieURL;
			
			if (movieURL != "" && movieURL.StartsWith("http://"))
				{
				if (useSSL) movieURL = movieURL.Replace("http://", "https://");
				}
					
				// Display Caption

			outputHtml += "<div class=AEYTfooter>";
			
				if (showPopup != "")
				{
					outputHtml += showPopup;
				}
			
String ua = (HttpContext.Current.Request.UserAgent ?? "").ToLower();
	if (trace) dmp += "<li>User Agent=" + ua;


			string popWidth = "640";
			string popHeight = "480";
			string posLeft = "30";
			string posTop = "30";

			if (! string.IsNullOrEmpty(showURL))
			{
				
				// Items after the caption set width, height, left and top for window.open. Missing
				// items keep 640, 480, 30 and 30.
				string[] items = showURL.Split(';');
				
				string popupURL = items[0].Replace("{title}", movieTitle);

				string panelStyle = "<div id=AEYTpopup style='margin-top:4px;";
				if (popupURL.StartsWith(">"))
				{
					popupURL = popupURL.Substring(1);
					panelStyle += "text-align:right";
				}
				if (popupURL.StartsWith("="))
				{
					popupURL = popupURL.Substring(1);
					panelStyle += "text-align:center";
				}

				// A caption ending in .gif, .jpg or .png is shown as an image link.
				if (popupURL.EndsWith(".gif") || popupURL.EndsWith(".jpg") || popupURL.EndsWith(".png"))
				{
					popupURL = "<img src='" + popupURL + "' border=0 title='Show video in popup window..'>";
				}
				
				if (items.Length > 1) popWidth = items[1];
				if (items.Length > 2) popHeight = items[2];
				if (items.Length > 3) posLeft = items[3];
				if (items.Length > 4) posTop = items[4];
				string url2 = showWin + movieURL;
				// "!" gives a plain link to the movie URL with id AEYTlink, which setPopupLinkN
				// updates when the video changes.
				if (popupURL.StartsWith("!"))
				{
					outputHtml += panelStyle + "'><a id=AEYTlink href='" + HttpUtility.HtmlAttributeEncode(movieURL) + "'>" + popupURL.Substring(1) + "</a></div>";
				}
				else
				{
				outputHtml += panelStyle + "'><a href='javascript:' onClick=\"javascript:window.open('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(url2)) + "','video','toolbar=0,location=0,directories=0,status=0,menubar=0,scrollbars=0,resizable=0,width=" + popWidth + ",height=" + popHeight + ",top=" + posTop + ",left=" + posLeft + "')\">" + popupURL + "</a></div>";
				}
			}

			outputHtml += "</div>";
			
			// Centering wraps everything built so far, including the script block, player and
			// footer.
			if (_CenterPlayer)
			outputHtml = "<div style='width:100%; text-align:center'><center>" + outputHtml + "</center></div>";

	}
			
			if (_ShowPlaylist)
	{
				// Side layouts put the player and caption in the left cell and the playlist in the
				// right cell of one table.
				if (ptDisplay > 0)
				{

			if (_ShowDescription)
				outputHtml += "<div id='AEMPCaption" + i + "' class=AEYTcaption style='padding-top:5px'></div>";
						
							outputHtml = "<table class=EvbeVio><tr><td class=AEYTplayer valign=top>" + outputHtml + "</td><td class=AEYTplaylistright valign=top style='padding:3px'>" + playlist + "</td></tr></table>";
				}
				else
				{
							// The table is closed when a branch left it open, except for card
							// layouts, which have none.
							if (! playlist.Contains("</table>") && ! plCards) 
								playlist += "</table>";
							outputHtml += playlist;
				}
			}
			else
			{
				string captionStyle = System.Configuration.ConfigurationSettings.AppSettings["AEMP_CaptionStyle"];
				if (string.IsNullOrEmpty(captionStyle)) captionStyle = "margin-top:3px; margin-bottom:0px";

				if (_ShowTitle || _ShowDescription)
				{
					if (movieTitle != "" || movieDescription != "")
					{
						if (chrome)
						outputHtml = outputHtml + "<p class=AEYTcaption style='" + captionStyle + "'>";
						
						if (_ShowTitle && movieTitle != "")
		outputHtml = outputHtml + "<strong>" + movieTitle + "</strong>";
						
						if (_ShowDescription && movieDescription != "")
		outputHtml = outputHtml + "<br>" + movieDescription;
		
						if (chrome)
		outputHtml += "</p>";
					}
				}
			}
			
			// register startup script (e.g. caption for first video)

			if (topVideo && showCaption && (! this.Page.ClientScript.IsStartupScriptRegistered("CaptionInit" + i)))
			{
				this.Page.ClientScript.RegisterStartupScript(typeof(string), "CaptionInit" + i, "setCaption" + i + "(0);", true);
			}

			// Loads the dialog script on demand so the modal popup links work on version 15 and
			// later.
			if (SPVersion >= 15 && _PopupPlayer)
			{
				outputHtml += "<script type=\"text/javascript\">\n";
				outputHtml += "SP.SOD.executeFunc('sp.ui.dialog.js', 'SP.UI.ModalDialog.showModalDialog', null);\n";
				outputHtml += "</script>\n";
			}

			if (SPVersion >= 15 && _ShowLikes)
			{
				
				outputHtml += "<script type=\"text/javascript\">\n";
				outputHtml += "SP.SOD.registerSod('reputation.js', '/_layouts/15/reputation.js');";
				outputHtml += "</script>\n";
			}
		}	// end licenseMode

			WriteOutput(writer, licenseMsg);
		}

		/// <summary>
		/// Writes outputHtml, then the CSS from the "css" option, the license message and, with
		/// trace on, the debug list. The two early return paths in RenderContents also rely on this
		/// order.
		/// </summary>
		private void WriteOutput(HtmlTextWriter writer, string licenseMsg)
		{
			writer.Write(outputHtml);
			

				// apply CSS style
				
			if (! string.IsNullOrEmpty(cssStyle))
			{
				writer.Write("<style>" + cssStyle + "</style>");
			}

			if (licenseMsg != "") writer.Write("<br>" + licenseMsg);
			
			if (trace) writer.Write("<ul style='clear:both;font:8pt Consolas;color:black;background-color:#ffffcc;padding-left:1.5em'>" + dmp + "</ul>");
		}

		/// <summary>
		/// Static, so every instance shares it; it holds whatever the most recent license check
		/// wrote.
		/// </summary>
		public static string licenseInfo = "";
		/// <summary>
		/// Incremented with Interlocked in RenderContents, so concurrent requests each get a
		/// distinct value before the modulo.
		/// </summary>
		static int playerInstanceCounter = 0;

	}
}
