/*
 * Fetches Default.aspx with settings in the query string, which the zone applies to the part's
 * Title and browsable properties, and checks the evaluation notice, license errors, traced
 * options, farm version, jQuery and the part's class; IE10ModeTests runs against its own site,
 * whose farm reports 14.
 */
using Xunit;

namespace ValroLor.Tests
{
	// EvbeVio on Default.aspx, its settings given in the query string as SharePoint's tool pane would.
	[Collection("Site")]
	public class WebPartTests
	{
		readonly Site site;

		public WebPartTests(Site site)
		{
			this.site = site;
		}

		[Fact]
		public void WithoutKeyTheEvaluationHasExpiredAndNoPlayerShows()
		{
			string page = site.Get("Default.aspx");
			Assert.Contains("30 day Evaluation period has expired!", page);
			Assert.Contains(">Evaluation Version</font></a>", page);
			Assert.DoesNotContain("<iframe", page);
			Assert.DoesNotContain("AEYTplaylist", page);
		}

		[Fact]
		public void MalformedLicenseKeyIsAnError()
		{
			string page = site.Get("Default.aspx?LicenseKey=AEYT-2-x");
			Assert.Contains("License Key Error", page);
			Assert.DoesNotContain("<iframe", page);
		}

		[Fact]
		public void TraceListsOptionsAndFarmVersionAndCssStyleIsApplied()
		{
			string page = site.Get("Default.aspx?Options=trace=1|css=.AEYT{color:red}");
			Assert.Contains("<li>Option trace=1<li>Option css=.AEYT{color:red}", page);
			Assert.Contains("<li>SP Version=16|Build=0", page);
			Assert.Contains("<style>.AEYT{color:red}</style>", page);
		}

		[Theory]
		[InlineData("AEdisabled=1")]
		[InlineData("Title=Videos/disabled")]
		public void DisabledPartRendersNothing(string query)
		{
			// Both queries must silence the part entirely: with trace on, no <li> at all shows
			// that not even the trace was written.
			string page = site.Get("Default.aspx?Options=trace=1&" + query);
			Assert.DoesNotContain("Evaluation", page);
			Assert.DoesNotContain("<li>", page);
		}

		[Fact]
		public void FarmOf2016HasNoIE10Mode()
		{
			// The example's web.config sets no farm version, so the farm reports 16 and the page
			// gets no IE=10 meta tag.
			Assert.DoesNotContain("IE=10", site.Get("Default.aspx"));
		}

		[Fact]
		public void ClicksRegisterJQueryUnlessItIsNone()
		{
			const string jquery = "<script language='javascript' src='https://ajax.googleapis.com/ajax/libs/jquery/1.8.2/jquery.min.js'></script>";
			Assert.Contains(jquery, site.Get("Default.aspx?Options=clicks=1"));
			Assert.DoesNotContain("jquery.min.js", site.Get("Default.aspx?Options=clicks=1|jquery=none"));
			Assert.DoesNotContain("jquery.min.js", site.Get("Default.aspx"));
		}

		[Fact]
		public void WpclassSetsThePartsClass()
		{
			// The zone writes the part's CssClass on its div, so wpclass replaces the default
			// "AEYT AEWebpart".
			Assert.Contains("<div class=\"AEYT AEWebpart\">", site.Get("Default.aspx"));
			Assert.Contains("<div class=\"MyVideos\">", site.Get("Default.aspx?Options=wpclass=MyVideos"));
		}
	}

	// The IE=10 meta tag that SharePoint 2010 pages get for browsers other than Chrome.
	public class IE10ModeTests : IClassFixture<Site14>
	{
		readonly Site14 site;

		public IE10ModeTests(Site14 site)
		{
			this.site = site;
		}

		[Fact]
		public void Farm14GivesIE10ModeInTheHeadUnlessChromeOrIE10Off()
		{
			const string meta = "<head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=10\"/>";
			Assert.Contains(meta, site.Get("Default.aspx"));
			// A Chrome user agent or IE10=0 drops the tag; the default agent of Site.Get is not
			// Chrome.
			Assert.DoesNotContain("IE=10", site.Get("Default.aspx", "Mozilla/5.0 Chrome/120.0"));
			Assert.DoesNotContain("IE=10", site.Get("Default.aspx?Options=IE10=0"));
		}
	}
}
