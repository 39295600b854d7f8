/*
 * Defines the combat event payloads as nested structs, and a MonoBehaviour base whose notify
 * methods, one per event, do nothing until a subclass overrides them. Each event goes by ref, so
 * an override can change its fields and the caller sees the change. The struct types also fit
 * Combat_Path_Trigger.notify_event, which picks handler methods by their ref parameter type.
 */
using N_combat_path;
using UnityEngine;

namespace N_game
{
	public class Event_Listener : MonoBehaviour
	{
		/// <summary>
		/// kill_effect and is_backstab travel with the two actors; any Actor field the raiser
		/// leaves unset is null.
		/// </summary>
		public struct event_actor_died
		{
			public Actor source;
			public Actor target;
			public Effect kill_effect;
			public bool is_backstab;
		}

		public struct event_actor_position_modified
		{
			public Actor actor;
			public Game_Position position;
			public bool is_final_position;

			public event_actor_position_modified(Actor actor, Game_Position position, bool is_final_position)
			{
				this.actor = actor;
				this.position = position;
				this.is_final_position = is_final_position;
			}
		}

		public struct event_actor_removed
		{
			public Actor actor;

			public event_actor_removed(Actor actor)
			{
				this.actor = actor;
			}
		}

		/// <summary>
		/// Has no constructor, so the raiser sets actor after new; left unset, it is null.
		/// </summary>
		public struct event_actor_spawned
		{
			public Actor actor;
		}

		/// <summary>
		/// turn_count comes with the team whose turn begins; event_end_turn carries the same pair
		/// for the turn that closes.
		/// </summary>
		public struct event_begin_turn
		{
			public E_team team;
			public int turn_count;

			public event_begin_turn(E_team team, int turn_count)
			{
				this.team = team;
				this.turn_count = turn_count;
			}
		}

		public struct event_end_turn
		{
			public E_team team;
			public int turn_count;

			public event_end_turn(E_team team, int turn_count)
			{
				this.team = team;
				this.turn_count = turn_count;
			}
		}

		public struct event_buff_applied
		{
			public Buff buff;
		}

		public struct event_buff_removed
		{
			public Buff buff;
		}

		public struct event_checkpoint_reached
		{
			public string checkpoint;
		}

		public struct event_combat_won
		{
			public bool is_final_cp;
		}

		/// <summary>
		/// damage and initial_unmodified_damage are unsigned, so they are never negative; healing
		/// in event_healing_dealt is a signed int.
		/// </summary>
		public struct event_damage_dealt
		{
			public Actor source;
			public Actor target;
			public Effect effect;
			public uint damage;
			public uint initial_unmodified_damage;
			public E_Damage_Range range;
			public E_Damage_Category category;
			public E_Damage_Type type;
			public E_Defense_Type defense_type;
			public bool should_be_reflected_in_ui;
			public bool is_backstab;
		}

		public struct event_dialogue_played
		{
			public int detail_value;
		}

		public struct event_healing_dealt
		{
			public Actor source;
			public Actor target;
			public Effect effect;
			public int healing;
		}

		public struct event_resource_updated
		{
			public Actor owner;
			public string resource_name;
			public float value;
			public float delta_value;
			public bool should_be_reflected_in_ui;

			public event_resource_updated(Actor owner, string resource_name, float value, float delta_value, bool should_be_reflected_in_ui)
			{
				this.owner = owner;
				this.resource_name = resource_name;
				this.value = value;
				this.delta_value = delta_value;
				this.should_be_reflected_in_ui = should_be_reflected_in_ui;
			}
		}

		/// <summary>
		/// Carries no data: its type alone tells a handler which event fired.
		/// </summary>
		public struct event_start_combat_path
		{
		}

		/// <summary>
		/// Overrides must keep the ref signature; a subclass that overrides none of these ignores
		/// every event.
		/// </summary>
		public virtual void notify_actor_died(ref event_actor_died e) {}
		public virtual void notify_actor_position_modified(ref event_actor_position_modified e) {}
		public virtual void notify_actor_removed(ref event_actor_removed e) {}
		public virtual void notify_actor_spawned(ref event_actor_spawned e) {}
		public virtual void notify_begin_turn(ref event_begin_turn e) {}
		public virtual void notify_end_turn(ref event_end_turn e) {}
		public virtual void notify_buff_applied(ref event_buff_applied e) {}
		public virtual void notify_buff_removed(ref event_buff_removed e) {}
		public virtual void notify_checkpoint_reached(ref event_checkpoint_reached e) {}
		public virtual void notify_combat_won(ref event_combat_won e) {}
		public virtual void notify_damage_dealt(ref event_damage_dealt e) {}
		public virtual void notify_dialogue_played(ref event_dialogue_played e) {}
		public virtual void notify_healing_dealt(ref event_healing_dealt e) {}
		public virtual void notify_resource_updated(ref event_resource_updated e) {}
		public virtual void notify_start_combat_path(ref event_start_combat_path e) {}
	}
}
