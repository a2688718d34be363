using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValroLor.Tests
{
	// The example site, started as the README does (example/start PORT) from the built solution.
	public class Site : IDisposable
	{
		public static readonly string Root = FindRoot();
		readonly Process process;
		readonly HttpClient client = new HttpClient();
		public readonly string Url;
		protected readonly string Folder;

		public Site() : this(Path.Combine(Root, "example"), 8180)
		{
		}

		protected Site(string folder, int port)
		{
			Url = "http://127.0.0.1:" + port + "/";
			Folder = folder;
			process = Process.Start(new ProcessStartInfo("bash", new[] { Path.Combine(folder, "start"), port.ToString() }) { RedirectStandardOutput = true });
			// Polls every half second for two minutes: errors are ignored while time remains and
			// the script still runs; otherwise Dispose stops the script and the error is rethrown.
			for (DateTime end = DateTime.Now.AddMinutes(2); ; Thread.Sleep(500))
			{
				try { if (Get("Default.aspx").Contains("</html>")) return; }
				catch (Exception) when (DateTime.Now < end && !process.HasExited) { }
				catch (Exception) { Dispose(); throw; }
			}
		}

		// the page's text, as a browser that is not Chrome gets it
		public string Get(string path, string userAgent = "Mozilla/5.0")
		{
			using var request = new HttpRequestMessage(HttpMethod.Get, Url + path);
			request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
			using var response = client.Send(request);
			// A status other than success throws here, so an error page fails the test instead of
			// being searched as text.
			response.EnsureSuccessStatusCode();
			return response.Content.ReadAsStringAsync().Result;
		}

		public HttpResponseMessage Post(string path)
		{
			// No body is sent and the status is not checked, so callers assert on it themselves.
			return client.PostAsync(Url + path, null).Result;
		}

		// SIGTERM: the start script stops its servers and removes its files
		public virtual void Dispose()
		{
			Process.Start("kill", process.Id.ToString()).WaitForExit();
			process.WaitForExit();
		}

		static string FindRoot()
		{
			// With no ValroLor.slnx in any folder above, GetDirectoryName ends at null and
			// Path.Combine throws.
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "ValroLor.slnx"))) dir = Path.GetDirectoryName(dir);
			return dir;
		}
	}

	/// <summary>
	/// Binds every class marked [Collection("Site")] to one shared Site on port 8180.
	/// </summary>
	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<Site>
	{
	}

	// A second site, a copy of the example whose farm reports SharePoint 2010 (14).
	public class Site14 : Site
	{
		public Site14() : base(Copy(), 8181)
		{
		}

		public override void Dispose()
		{
			base.Dispose();
			Directory.Delete(Folder, true);
		}

		static string Copy()
		{
			string copy = Directory.CreateTempSubdirectory("valrolor-sp14.").FullName;
			string example = Path.Combine(Root, "example");
			foreach (string file in Directory.GetFiles(example, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(copy, Path.GetRelativePath(example, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			string config = Path.Combine(copy, "web.config");
			// SPFarm.BuildVersion reads this key; it is added only where web.config has the
			// literal <appSettings> tag.
			File.WriteAllText(config, File.ReadAllText(config).Replace("<appSettings>", "<appSettings><add key=\"SPFarmBuildVersion\" value=\"14.0.0.0\" />"));
			return copy;
		}
	}
}
