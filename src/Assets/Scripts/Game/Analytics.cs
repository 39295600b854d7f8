/*
 * A singleton made on the first call to GS() that sends each named event, with its data, to Unity
 * Analytics as a custom event.
 */
using System.Collections.Generic;

namespace N_application
{
	public class Analytics
	{
		private static Analytics m_self_reference;

		public static Analytics GS()
		{
			if (m_self_reference == null)
			{
				m_self_reference = new Analytics();
			}
			return m_self_reference;
		}

		public void post_event(string event_name, Dictionary<string, object> event_data)
		{
			UnityEngine.Analytics.Analytics.CustomEvent(event_name, event_data);
		}
	}
}
