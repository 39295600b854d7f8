/*
 * A state machine event whose only data is an E_Game_State_Event_Type, exposed as an int through
 * type().
 */
namespace N_game
{
    //
    // Game
    //
    public struct game_state_machine_event : N_application.State_Machine_Event
    {
        E_Game_State_Event_Type m_type;

        public game_state_machine_event( E_Game_State_Event_Type type )
        {
            m_type = type;
        }

        public int type()
        {
            return (int)m_type;
        }
    }
}
