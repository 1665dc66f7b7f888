// Stand-in for AnalyticsPack.Analytics (the maker's analytics SDK): one class for both names; events sent are written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AnalyticsPack
{
	public class Analytics
	{
		public static readonly Analytics Instance = new Analytics();

		public Menu CurrentMenu = Menu.MainMenu;
		public readonly AnalyticsEvents events = new AnalyticsEvents();
		public IExtEvent extEvent;
	}

	public class AnalyticsEvents
	{
		// Logs "Analytics event NAME {k=v, ...}"; nothing is sent anywhere.
		public void SendEvent(string name, Dictionary<string, string> values)
		{
			var pairs = values == null ? "" : string.Join(", ", values.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics event " + name + " {" + pairs + "}");
		}
	}
}
