namespace N_criteria_shared
{
	// Names a detail or criterion attribute by the hash of its name.
	public struct attribute_id
	{
		public int name_checksum;

		public static bool operator ==( attribute_id a, attribute_id b )
		{
			return a.name_checksum == b.name_checksum;
		}

		public static bool operator !=( attribute_id a, attribute_id b )
		{
			return a.name_checksum != b.name_checksum;
		}
	}
}
