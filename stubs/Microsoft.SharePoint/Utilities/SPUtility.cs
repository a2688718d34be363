// Stand-in for SharePoint's utilities (the host is not available here).
using System;

namespace Microsoft.SharePoint.Utilities
{
	public static class SPUtility
	{
		// the server's time, in UTC
		public static DateTime GetServerNow(SPWeb web)
		{
			return DateTime.UtcNow;
		}

		// the time from start to end in its largest whole unit, "No Date" for less than a minute
		public static string TimeDeltaAsString(DateTime start, DateTime end)
		{
			TimeSpan delta = end - start;
			if (delta.TotalDays >= 1) return (int) delta.TotalDays + " days";
			if (delta.TotalHours >= 1) return (int) delta.TotalHours + " hours";
			if (delta.TotalMinutes >= 1) return (int) delta.TotalMinutes + " minutes";
			return "No Date";
		}
	}
}
