/*
 * Implements ITracker by sending every call to App Center Analytics as an event named "Event",
 * with category, action, label and value as properties. The value is sent as text, and a null
 * label is passed through as-is.
 */
using System.Collections.Generic;
using Mobile.Core.Interfaces;
using Microsoft.AppCenter.Analytics;

namespace LannoTix.Helpers
{
	public class TrackerHelper : ITracker
	{
		public void Send(string category, string action, string label = null, long val = 0)
		{
			Analytics.TrackEvent("Event", new Dictionary<string,string>
			{
				{"Category", category},
				{"Action", action},
				{"Label", label},
				{"Val", val.ToString()},
			});
		}
	}
}
