// Stand-in for Unity's UnityEngine.Analytics.Analytics: custom events are written to the log through Debug.Log, nothing is sent.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics {
	public enum AnalyticsResult { Ok }

	public static class Analytics {
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			StringBuilder line = new StringBuilder("Analytics event: ").Append(customEventName);
			if (eventData != null) {
				string separator = " {";
				foreach (KeyValuePair<string, object> p in eventData) { line.Append(separator).Append(p.Key).Append(": ").Append(p.Value); separator = ", "; }
				if (eventData.Count > 0) line.Append("}");
			}
			Debug.Log(line.ToString());
			return AnalyticsResult.Ok;
		}
	}
}
