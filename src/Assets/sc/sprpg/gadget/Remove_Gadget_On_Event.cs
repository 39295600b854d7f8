/*
 * Removes the Gadget on the same object after m_turns_alive end-turn notifications, registering
 * with Event_System in Awake and unregistering in OnDestroy. Removal waits for the next Update.
 */
using UnityEngine;

namespace N_combat_path
{
using game = N_game;

public class Remove_Gadget_On_Event : game.Event_Listener
{
	[SerializeField] private int m_turns_alive;

	private Gadget m_gadget;
	private int m_turn_count;
	private bool m_should_be_destroyed;

	private void Awake()
	{
		m_gadget = GetComponent<Gadget>();

		m_turn_count = 0;
		game.Event_System.GS().register_listener(this, null);
	}

	public override void notify_end_turn(ref game.Event_Listener.event_end_turn eet)
	{
		m_turn_count++;

		// Equality test: a value of 2 removes on the second turn end, while 0 or less never
		// matches.
		if (m_turn_count == m_turns_alive)
			m_should_be_destroyed = true;
	}

	private void Update()
	{
		if (m_should_be_destroyed)
		{
			Combat_Path.GS().get_gadget_controller().remove_gadget(m_gadget.get_gadget_info(), m_gadget.get_position(),
				m_gadget.get_owner(), false);
			m_should_be_destroyed = false;
		}
	}

	private void OnDestroy()
	{
		game.Event_System.GS().unregister_listener(this, null);
	}
}
}
