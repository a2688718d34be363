/*
 * Requests pages of the shared example site and checks their text: the tool pane view renders an
 * editor after the part, and the connection traces show on Connected.aspx but not on Default.aspx.
 */
using Xunit;

namespace ValroLor.Tests
{
	// The host's tool pane, which shows MyEditor, and the providers of Connected.aspx connected to EvbeVio.
	[Collection("Site")]
	public class ConnectionTests
	{
		readonly Site site;

		public ConnectionTests(Site site)
		{
			this.site = site;
		}

		[Fact]
		public void ToolPaneShowsMyEditorAfterThePart()
		{
			string page = site.Get("Default.aspx?ToolPaneView=2");
			int part = page.IndexOf("30 day Evaluation period has expired!");
			int editor = page.IndexOf("YouTube Web Part<br>&copy; 2021");
			// IndexOf gives -1 for missing text, so part >= 0 with editor > part proves that both
			// are present and that the editor comes later.
			Assert.True(part >= 0 && editor > part);
			Assert.Contains("<span style='color:gray'>Version 1.1.11</span>", page);
		}

		[Fact]
		public void ConnectedPageTracesFieldAndFilterConnections()
		{
			string page = site.Get("Connected.aspx?Options=trace=1&search=zoo&video=2");
			Assert.Contains("<li>FieldConsumer is connected", page);
			Assert.Contains("<li>Set Consumer Filter Connection", page);
			Assert.DoesNotContain("FieldConsumer", site.Get("Default.aspx?Options=trace=1"));
		}
	}
}
