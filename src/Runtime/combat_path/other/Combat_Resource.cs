/*
 * Describes one named combat resource, with its amount, cap, regeneration and display flags. It
 * serves both as a pool entry and as a cost entry.
 */
using System;
using UnityEngine;
using N_game;

namespace N_combat_path
{
	[Serializable]
	public class Combat_Resource
	{
		public string m_name;
		public float m_amount;
		public bool m_should_exhaust_resource;
		public float m_regen_rate;
		public float m_max;
		public bool m_persist_across_CP_boundary;
		public bool m_should_be_listed_in_actor_resource_list;

		static public Combat_Resource find_non_default_resource(Ability_Info info, Actor owner, Combat_Resource[] resources)
		{
			foreach(Combat_Resource resource in resources)
			{
				// Returns the first resource whose name is none of the three fixed names, or null
				// if every name matches or the array is empty.
				if(resource.m_name == "action")
				{
					continue;
				}
				if(resource.m_name == "focus")
				{
					continue;
				}
				if(resource.m_name == "movement")
				{
					continue;
				}

				return resource;
			}


			return null;
		}
	}
}
