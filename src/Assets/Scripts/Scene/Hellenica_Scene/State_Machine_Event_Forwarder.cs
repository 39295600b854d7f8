using N_game;
using UnityEngine;

// Messy hack used to send game events from animated objects which can't be bothered to find and use the global Game_State_Machine singleton
// We expect our designers will do so many crazy things with small amounts of complexity (e.g. messing up an animation clip) that they can't be bothered with a full event forwarding solution
public class State_Machine_Event_Forwarder : MonoBehaviour {

    public void forward_event()
    {
        Game_State_Machine.GS().fire_event(new game_state_machine_event(m_event_to_forward), null);
    }

    [SerializeField]
    private E_Game_State_Event_Type m_event_to_forward;
}
