// Stand-in for SharePoint's farm (the host is not available here): its build version is the site's
// SPFarmBuildVersion setting in web.config, 16.0.0.0 (SharePoint 2016 and later) when unset.
using System;
using System.Configuration;

namespace Microsoft.SharePoint.Administration
{
	public class SPFarm
	{
		public static SPFarm Local
		{
			get { return new SPFarm(); }
		}

		public Version BuildVersion
		{
			get { return new Version(ConfigurationManager.AppSettings["SPFarmBuildVersion"] ?? "16.0.0.0"); }
		}
	}
}
