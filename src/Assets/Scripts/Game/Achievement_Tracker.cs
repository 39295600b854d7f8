using System.Collections.Generic;

namespace N_application
{
	/// <summary> Counts each achievement event by id (no platform back end: each is logged); the counts are saved with the playthrough. </summary>
	public class Achievement_Tracker
	{
		private static Achievement_Tracker m_self_reference;

		private Dictionary<string, int> m_event_counts;

		private Achievement_Tracker()
		{
			m_event_counts = new Dictionary<string, int>();
		}

		public static Achievement_Tracker GS()
		{
			if (m_self_reference == null)
			{
				m_self_reference = new Achievement_Tracker();
			}
			return m_self_reference;
		}

		public void on_achievement_event(string achievement_id)
		{
			int count;
			m_event_counts.TryGetValue(achievement_id, out count);
			m_event_counts[achievement_id] = count + 1;
			UnityEngine.Debug.Log("Achievement event: " + achievement_id + " (" + (count + 1) + ")");
		}

		public Dictionary<string, int> export_tracking_data()
		{
			return new Dictionary<string, int>(m_event_counts);
		}

		public void import_tracking_data(Dictionary<string, int> tracking_data)
		{
			m_event_counts = new Dictionary<string, int>(tracking_data);
		}
	}
}
