/*
 * Holds an actor's pool of named combat resources and keeps listeners in step with it: it checks
 * and pays costs, adds generated amounts, clears entries and applies regeneration through refresh.
 * Each change raises a resource-updated event with the owner, the resource name, the new amount
 * and the signed change. The owner is found lazily from the parent object's Actor component.
 * pay_resources calls can_pay_resources itself before changing anything, so callers need no
 * separate check.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using N_game;

namespace N_combat_path
{
	[Serializable]
	public class Combat_Resource_Package : MonoBehaviour
	{
		// Data
		public Combat_Resource[] m_resources;
		/// <summary>
		/// Not serialized; filled on the first get_owner call.
		/// </summary>
		[NonSerialized]
		private Actor m_owner;
		// --

		// Actions
		public bool can_pay_resources(Combat_Resource[] resources_to_pay)
		{
			// Every cost entry must be covered by a pool entry with the same name and at least the
			// cost amount. The first uncovered entry returns false, and an empty cost array
			// passes.
			foreach(Combat_Resource pay_resource in resources_to_pay)
			{
				bool found = false;
				foreach(Combat_Resource resource in m_resources)
				{
					if(resource.m_name == pay_resource.m_name && resource.m_amount >= pay_resource.m_amount)
					{
						found = true;
					}
				}

				if(!found)
				{
					return false;
				}
			}

			// Note, this implies that all resources_to_pay has resources separate by resource name.
			// ie Can't contain blood+blood or adrenaline+adrenaline

			return true;
		}
		public bool pay_resources(Combat_Resource[] resources_to_pay)
		{
			// Because of this check, no amount changes unless every cost can be met.
			if(!can_pay_resources(resources_to_pay))
			{
				return false;
			}

			foreach(Combat_Resource pay_resource in resources_to_pay)
			{
				foreach(Combat_Resource resource in m_resources)
				{
					if(resource.m_name == pay_resource.m_name)
					{
						// The earlier check keeps the result non-negative. For example, 5 held
						// minus a cost of 2 leaves 3, which is reported as a change of -2.
						float old_amount = resource.m_amount;
						resource.m_amount -= pay_resource.m_amount;
						// An exhausting cost wipes out the rest of the pool. With 5 held and a
						// cost of 2, the amount ends at 0 and the event reports -5.
						if(pay_resource.m_should_exhaust_resource)
						{
							resource.m_amount = 0.0f;
						}
						Event_Listener.event_resource_updated created_event = new Event_Listener.event_resource_updated(get_owner(), resource.m_name, resource.m_amount, resource.m_amount - old_amount, resource.m_should_be_listed_in_actor_resource_list);
						Event_System.GS().notify_resource_updated(ref created_event);
					}
				}
			}

			return true;
		}

		public void generate_resource(string resource_name, float amount)
		{
			foreach(Combat_Resource resource in m_resources)
			{
				if(resource.m_name == resource_name)
				{
					float old_amount = resource.m_amount;
					// Gains are clamped to the range 0 to max. With 8 held, a max of 10 and +5,
					// the amount becomes 10 and the event reports +2. Only the first matching
					// entry changes, and an unknown name changes nothing and raises no event.
					resource.m_amount = Mathf.Clamp(resource.m_amount + amount, 0.0f, resource.m_max);
					Event_Listener.event_resource_updated created_event = new Event_Listener.event_resource_updated(get_owner(), resource.m_name, resource.m_amount, resource.m_amount - old_amount, resource.m_should_be_listed_in_actor_resource_list);
					Event_System.GS().notify_resource_updated(ref created_event);
					break;
				}
			}

		}
		public void generate_resources(Combat_Resource[] resources)
		{
			foreach(Combat_Resource resource in resources)
			{
				generate_resource(resource.m_name, resource.m_amount);
			}
		}
		public void clear_resource(string resource_name)
		{
			Combat_Resource resource = get_resource(resource_name);
			if(resource != null)
			{
				float old_amount = resource.m_amount;
				resource.m_amount = 0;
				// The change is reported as the negative of the old amount.
				Event_Listener.event_resource_updated created_event = new Event_Listener.event_resource_updated(get_owner(), resource.m_name, resource.m_amount, ((float) -1) * old_amount, resource.m_should_be_listed_in_actor_resource_list);
				Event_System.GS().notify_resource_updated(ref created_event);
			}
		}

		// Queries
		public Combat_Resource get_resource(string resource_name)
		{
			for (int i=0; i<m_resources.Length; ++i)
			{
				if (m_resources[i].m_name == resource_name)
				{
					return m_resources[i];
				}
			}

			return null;
		}

		public Actor get_owner()
		{
			if(m_owner == null)
			{
				// While no owner is cached, each call checks the parent again. The result stays
				// null if there is no parent or the parent has no Actor.
				Transform parent = gameObject.transform.parent;
				if(parent != null)
				{
					m_owner = parent.gameObject.GetComponent<Actor>();
				}

			}

			return m_owner;
		}

		public void refresh()
		{
			foreach(Combat_Resource resource in m_resources)
			{
				float old_amount = resource.m_amount;

				// Each entry gains its regen rate, clamped to the range 0 to max. An event is
				// raised even when the amount does not change.
				resource.m_amount += resource.m_regen_rate;
				resource.m_amount = Mathf.Clamp(resource.m_amount, 0.0f, resource.m_max);
				Event_Listener.event_resource_updated created_event = new Event_Listener.event_resource_updated(get_owner(), resource.m_name, resource.m_amount, resource.m_amount - old_amount, resource.m_should_be_listed_in_actor_resource_list);
				Event_System.GS().notify_resource_updated(ref created_event);
			}
		}

		public List<Combat_Resource> get_resources_for_display()
		{
			List<Combat_Resource> listed_resources = new List<Combat_Resource>();

			foreach(Combat_Resource resource in m_resources)
			{
				// Only entries flagged for the actor resource list are returned, in pool order.
				if(resource.m_should_be_listed_in_actor_resource_list == false)
				{
					continue;
				}

				listed_resources.Add(resource);
			}

			return listed_resources;
		}
	}
}
