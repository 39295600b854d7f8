/*
 * Pools and plays particle effects by type, mainly hit effects for damage events. initialize
 * builds an empty instance list for every inspector entry plus one for EPT_INVALID, and spawn,
 * stop_instances_of and shut_down all use that map, so initialize must run first. Damage events
 * from the event system are mapped to a particle type and spawned on the target. spawn reuses an
 * inactive pooled instance or instantiates the type's prefab under the anchor. Awake stores a
 * static instance that GS returns.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using N_game;

namespace N_combat_path
{
	public class Particle_Controller : Event_Listener
	{
		#region Constants
		private const string C_PARTICLE_CONTROLLER_LISTENER = "particle_controller";
		#endregion // Constants

		#region Nested_Types

		[System.Serializable]
		public struct Particle_Entry
		{
			public E_Particle_Type type;
			public Particle prefab;
		}

		#endregion

		#region Member_Fields
		
		[SerializeField]
		private Transform m_particle_anchor;
		[SerializeField]
		private List<Particle_Entry> m_particle_entries;

		#endregion // Member_Fields
		
		#region Member_Data

		/// <summary>
		/// Set in Awake, so the last controller to wake is the one GS returns; the editor-only
		/// setter can replace it.
		/// </summary>
		private static Particle_Controller m_self_reference;
		#endregion // Member_Data

		#region Member_Properties
		/// <summary>
		/// Holds every instance ever created for a type, active or not; instances are only removed
		/// by shut_down.
		/// </summary>
		private Dictionary<E_Particle_Type, List<Particle>> m_particle_map;
		#endregion // Member_Properties

		#region Accessors

		public static Particle_Controller GS()
		{
			return m_self_reference;
		}
		#endregion // Accessors

		#region Public_Methods

		public void initialize()
		{
			m_particle_map = new Dictionary<E_Particle_Type, List<Particle>>();
			foreach (Particle_Entry entry in m_particle_entries)
			{
				// A type listed twice in the inspector still gets one list, because the second
				// assignment overwrites the first.
				m_particle_map[entry.type] = new List<Particle>();
			}
			// must add one additional entry that is not in the Entries from the inspector to house instances of a specific type for which a particle may not exist.
			m_particle_map[E_Particle_Type.EPT_INVALID] = new List<Particle>();
		}

		public void shut_down()
		{
			foreach(List<Particle> particle_list in m_particle_map.Values)
			{
				foreach (Particle particle in particle_list)
				{
					// Destroys every pooled instance, then the map is nulled, so initialize must
					// run again before any spawn.
					DestroyImmediate(particle.gameObject);
				}
			}
			m_particle_map.Clear();
			m_particle_map = null;
		}

		/// <summary>
		/// Collision always maps to a normal hit. For the Normal category, an armored target hit by
		/// Piercing gets Hit_Pierced, and an unlisted damage type gets Hit_Armored. Other
		/// categories or defense types leave EPT_INVALID, and nothing spawns.
		/// </summary>
		public override void notify_damage_dealt(ref event_damage_dealt e)
		{
			E_Particle_Type particle_type = E_Particle_Type.EPT_INVALID;

			if (e.category == E_Damage_Category.Collision)
			{
				particle_type = E_Particle_Type.EPT_Hit_Normal;
			}
			else if (e.category == E_Damage_Category.Normal)
			{
				if (e.defense_type == E_Defense_Type.Normal)
				{
					particle_type = E_Particle_Type.EPT_Hit_Normal;
				}
				else if (e.defense_type == E_Defense_Type.Armored)
				{
					if (e.type == E_Damage_Type.Piercing)
					{
						particle_type = E_Particle_Type.EPT_Hit_Pierced;
					}
					else if (e.type == E_Damage_Type.Magic)
					{
						particle_type = E_Particle_Type.EPT_Hit_Magic;
					}
					else if (e.type == E_Damage_Type.Ethereal)
					{
						particle_type = E_Particle_Type.EPT_Hit_Normal;
					}
					else
					{
						particle_type = E_Particle_Type.EPT_Hit_Armored;
					}
				}
				else if (e.defense_type == E_Defense_Type.Ethereal)
				{
					if (e.type == E_Damage_Type.Magic)
					{
						particle_type = E_Particle_Type.EPT_Hit_Magic;
					}
					else if (e.type == E_Damage_Type.Ethereal)
					{
						particle_type = E_Particle_Type.EPT_Hit_Magic;
					}
					else
					{
						particle_type = E_Particle_Type.EPT_Hit_Ethereal;
					}
				}
			}

			if (particle_type != E_Particle_Type.EPT_INVALID)
			{
				spawn(particle_type, e.target);
			}
		}

		/// <summary>
		/// We use the Particle Prefab to get access to its durations so that we can delay actions based on the duration of a particle's playback.
		/// </summary>
		public int get_duration_of_particle(E_Particle_Type type)
		{
			Particle particle_prefab = get_particle_prefab(type);
			if (particle_prefab != null)
			{
				return particle_prefab.get_duration();
			}
			// Types without an inspector entry report a duration of zero.
			return 0;
		}

		public Particle spawn(E_Particle_Type type, Actor actor)
		{
			return spawn(type, actor, actor.get_model().get_position());
		}

		public Particle spawn(E_Particle_Type type, Game_Position game_position)
		{
			return spawn(type, null, Base_Level.GS().get_world_position(game_position));
		}

		public Particle spawn(E_Particle_Type type, Actor actor, Vector3 world_position)
		{
			List<Particle> instance_list = null;
			Particle instance = null;

			// Outside play mode nothing is spawned and null is returned.
			if (Application.isPlaying)
			{
				E_Particle_Type particle_type = type;
				if (m_particle_map.ContainsKey(type))
				{
					instance_list = m_particle_map[type];
				}
				else
				{
					// Types without a list use the EPT_INVALID pool, and the prefab lookup below
					// then also uses EPT_INVALID, so spawn returns null unless that type has an
					// entry.
					instance_list = m_particle_map[E_Particle_Type.EPT_INVALID];
					particle_type = E_Particle_Type.EPT_INVALID;
				}

				foreach(Particle instanced_particle in instance_list)
				{
					// The first inactive instance in list order is reused; otherwise the pool
					// grows by one.
					if (!instanced_particle.is_active())
					{
						instance = instanced_particle;
						break;
					}
				}
				
				if (instance == null)
				{
					Particle prefab = get_particle_prefab(particle_type);
					if (prefab == null)
					{
						return null;
					}
					// The position given here does not matter because localPosition is set after
					// parenting.
					instance = Instantiate<Particle>(prefab, Vector3.one, Quaternion.identity) as Particle;
					instance.transform.SetParent(m_particle_anchor, false);
					instance_list.Add(instance);
				}
				instance.reset();
				// The position is applied in the anchor's local space, not the world's.
				instance.transform.localPosition = world_position;

				// Following needs both an actor and an instance that allows it; position-based
				// spawns pass a null actor.
				if (actor != null && instance.get_should_follow_target())
				{
					instance.set_follow_target(actor.get_model().transform);
				}

				instance.start();
			}

			return instance;
		}

		public void stop_instances_of(E_Particle_Type type)
		{
			if (m_particle_map.ContainsKey(type))
			{
				List<Particle> instance_list = m_particle_map[type];
				foreach (Particle instance in instance_list)
				{
					// Resets every instance of the type, active or not; unknown types are ignored.
					instance.reset();
				}
			}
		}

		#endregion

		#region Private_Methods

		private Particle get_particle_prefab(E_Particle_Type type)
		{
			Particle particle_prefab = null;
			// Linear search, so the first entry with a matching type wins.
			foreach (Particle_Entry entry in m_particle_entries)
			{
				if (entry.type == type)
				{
					particle_prefab = entry.prefab;
					break;
				}
			}

			return particle_prefab;
		}
		#endregion // Private_Methods
		
		#region Unity_Methods

		private void Awake()
		{
			m_self_reference = this;
		}
		
		private void Start()
		{ 
			// Registering in Start and unregistering in OnDestroy keeps the listener tied to this
			// object's lifetime.
			Event_System.GS().register_listener(this, C_PARTICLE_CONTROLLER_LISTENER);
		}

		private void OnDestroy()
		{
			Event_System.GS().unregister_listener(this, C_PARTICLE_CONTROLLER_LISTENER);
		}
		#endregion // Unity_Methods

		#region Editor_Methods

		/// <summary>
		/// Calls to this method are removed unless UNITY_EDITOR is defined.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public void set_particle_controller_instance(Particle_Controller particle_controller)
		{
			Particle_Controller.m_self_reference = particle_controller;
		}
			
		#endregion // Editor_Methods
	}
}
