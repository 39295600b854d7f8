using System.Collections.Generic;
using UnityEngine;
using N_application;

namespace N_game
{
	// Art looked up by name in the asset lists (string-table files of lower-case name, then resource path).
	public static class Asset_Manager
	{
		private static Dictionary<string, string> m_character_portraits;

		public static Sprite get_character_portrait_large(string name)
		{
			if (m_character_portraits == null)
			{
				m_character_portraits = String_Table_Serializer.load_string_table(Directories.character_portraits_asset_list_path);
			}

			string path;
			if (m_character_portraits.TryGetValue(name.ToLower(), out path))
			{
				return Resources.Load(path, typeof(Sprite)) as Sprite;
			}
			return null;
		}
	}
}
