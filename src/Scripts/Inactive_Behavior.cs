/*
 * Keeps an actor dormant until a player-team actor comes within m_activation_range horizontally.
 * It then swaps in a copy of the m_behavior_on_activate prefab as the actor's AI behavior and
 * destroys itself. Activation spreads to every other inactive behavior whose m_activation_id
 * matches one of this behavior's joint ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using N_combat_path;

public class Inactive_Behavior : Ai_Behavior
{
    const int MAX_JOINT_ACTIVATION_IDS = 3;
    public Inactive_Behavior()
    {
        m_being_activated = false;
    }
    public int m_activation_range;
	public Ai_Behavior m_behavior_on_activate;
    public string m_activation_id; //this id is activated by other behaviors that have a matching joint activation id.
	public string[] m_joint_activation_ids = new string[MAX_JOINT_ACTIVATION_IDS];
	private bool m_being_activated;

	public override void activate()
	{
		// Set first, so the activation chain below cannot come back and activate this behavior a
		// second time.
		m_being_activated = true;
		GameObject new_behavior = Instantiate(m_behavior_on_activate.gameObject);
		new_behavior.transform.parent = m_actor.get_ai().transform;

		Ai_Behavior new_behavior_ai = m_actor.get_ai().get_behavior();
		new_behavior_ai = new_behavior.GetComponent<Ai_Behavior>();
		m_actor.get_ai().set_behavior(new_behavior_ai);
		new_behavior_ai.reset();

		// Unity delays the actual destruction until after the current update loop, so the loop
		// below still runs.
		Destroy(gameObject);

		//activate other behaviors joined with this one
		Inactive_Behavior[] ib = FindObjectsOfType(typeof(Inactive_Behavior)) as Inactive_Behavior[];
		foreach (Inactive_Behavior b in ib)
		{
			for (int i = 0; i < MAX_JOINT_ACTIVATION_IDS; i++)
			{
				if (m_joint_activation_ids[i] == null) continue;
				if (b.m_actor == null) continue;
				if (b.m_being_activated) continue;

				if (m_joint_activation_ids[i] == b.m_activation_id)
				{
					b.activate();
				}
			}
		}
	}

	public override IEnumerator process()
	{
		Actor[] actors = FindObjectsOfType(typeof(Actor)) as Actor[];
		foreach (Actor a in actors)
		{
			// The range check is inclusive, and the first qualifying player actor triggers a
			// single activation.
			if (a.get_team() == E_team.player &&
				Base_Level.get_horizontal_distance(a.get_position(), m_actor.get_position()) <= m_activation_range)
			{
				activate();
				break;
			}
		}
        yield break;
    }
}
