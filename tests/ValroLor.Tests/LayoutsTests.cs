/*
 * Requests the product's _layouts pages, script and image from the shared example site; the clicks
 * test changes the site's Content.xml and puts its text back afterwards, since every test of the
 * collection uses the same site.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ValroLor.Tests
{
	// The product's layout files, at the addresses that the web part's markup gives.
	[Collection("Site")]
	public class LayoutsTests
	{
		readonly Site site;

		public LayoutsTests(Site site)
		{
			this.site = site;
		}

		[Fact]
		public void VideoPopupPlaysWatchAddressThroughItsEmbedAddress()
		{
			// The movie address is not encoded, but having no ampersand it reaches the page whole,
			// v=M7lc1UVf-VE included.
			string page = site.Get("_layouts/ValroLor/AEVideo.aspx?movie=https://www.youtube.com/watch?v=M7lc1UVf-VE");
			Assert.Contains("<iframe class=AEYTiframe src=\"https://www.youtube.com/embed/M7lc1UVf-VE\"", page);
		}

		[Fact]
		public void TwoClicksRaiseTheItemsClicksByTwo()
		{
			string content = Path.Combine(Site.Root, "example", "App_Data", "Content.xml");
			string original = File.ReadAllText(content);
			try
			{
				double before = Clicks(content, "2");
				// The two posts go through both layout addresses, one with Site=/, and each must
				// add one to item 2's Clicks.
				Assert.True(site.Post("_layouts/15/ValroLor/AEClicks.aspx?IsDlg=1&List=Videos&item=2").IsSuccessStatusCode);
				Assert.True(site.Post("_layouts/ValroLor/AEClicks.aspx?IsDlg=1&List=Videos&Site=/&item=2").IsSuccessStatusCode);
				Assert.Equal(before + 2, Clicks(content, "2"));
			}
			finally
			{
				File.WriteAllText(content, original);
			}
		}

		[Fact]
		public void LikesScriptAndPlayButtonAreServed()
		{
			Assert.Contains("function AELikePage(linkID, webUrl, listId, itemId)", site.Get("_layouts/15/images/ValroLor/AELikes.js"));
			Assert.StartsWith("GIF89a", site.Get("_layouts/images/ValroLor/play.gif"));
			Assert.StartsWith("GIF89a", site.Get("_layouts/15/images/ValroLor/play.gif"));
		}

		static double Clicks(string content, string id)
		{
			// Single throws unless exactly one Item has ID 2, and casting a missing Clicks
			// attribute to double throws, so either case stops the test.
			return (double) XDocument.Load(content).Descendants("Item").Single(item => (string) item.Attribute("ID") == id).Attribute("Clicks");
		}
	}
}
