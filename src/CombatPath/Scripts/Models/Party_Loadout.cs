/*
 * Holds a saved party as a ScriptableObject asset: a list of characters, each paired with one
 * on/off flag per custom ability option of that character. Flags are filled from the character's
 * options, with non-optional options switched on, when a character is added, and refilled by
 * refresh when the counts stop matching.
 */
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
	public class Party_Loadout : ScriptableObject
	{
		[System.Serializable]
		public class Loadout
		{
			public Character_Definition character;
			/// <summary>
			/// Parallel to the character's custom ability options: the flag at index i belongs to
			/// option i.
			/// </summary>
			public List<bool> active_flags;

			public Loadout()
			{
				active_flags = new List<bool>();
			}
		}

#pragma warning disable 0649
		[SerializeField]
		private List<Loadout> m_loadouts;

#pragma warning restore 0649

		#region Accessors
		public List<Loadout> get_loadouts()
		{
			return m_loadouts;
		}
		#endregion // Accessors

		#region Public_Methods
		public bool contains_character_definition(Character_Definition character)
		{
			foreach(Loadout loadout in m_loadouts)
			{
				if (loadout.character == character)
				{
					return true;
				}
			}
		
			return false;
		}

		/// <summary>
		/// Appends without checking for an existing entry, so a character added twice gets two
		/// loadouts.
		/// </summary>
		public void add_character_definition(Character_Definition character)
		{
			if (m_loadouts == null)
			{
				m_loadouts = new List<Loadout>();
			}
			Loadout new_loadout = new Loadout();
			new_loadout.character = character;

			List<Character_Definition.Custom_Ability_Option> options = character.get_custom_ability_options();
			foreach(Character_Definition.Custom_Ability_Option option in options)
			{
				new_loadout.active_flags.Add(!option.get_is_optional());
			}

			m_loadouts.Add(new_loadout);
		}

		/// <summary>
		/// Rebuilds flags only on a count mismatch: with 3 options and 2 saved flags, all flags are
		/// cleared and refilled with defaults, losing earlier choices; equal counts leave flags
		/// untouched even if options changed.
		/// </summary>
		public void refresh()
		{
			if (m_loadouts != null)
			{
				for (int index = 0; index < m_loadouts.Count; index++)
				{
					if (m_loadouts[index].character.get_custom_ability_options().Count != m_loadouts[index].active_flags.Count)
					{
						m_loadouts[index].active_flags.Clear();
						foreach (Character_Definition.Custom_Ability_Option option in m_loadouts[index].character.get_custom_ability_options())
						{
							m_loadouts[index].active_flags.Add(!option.get_is_optional());
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes only the first loadout for that character.
		/// </summary>
		public void remove_character_definition(Character_Definition character)
		{
			if (m_loadouts != null)
			{
				for (int index = 0; index < m_loadouts.Count; index++)
				{
					if (m_loadouts[index].character == character)
					{
						m_loadouts.RemoveAt(index);
						break;
					}
				}
			}
		}

		#endregion // Public_Methods
	}
}
