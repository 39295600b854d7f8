using N_dialogue_resolution;

namespace N_game
{
  // The player's requests to move the dialogue on: continue to the reply that follows, or skip to the end of the conversation.
  public class Control_System
  {
    private static Control_System m_self_reference;

    public static Control_System GS()
    {
      if (m_self_reference == null)
      {
        m_self_reference = new Control_System();
      }

      return m_self_reference;
    }

    public void request_continue_dialogue()
    {
      if (!dialogue_resolution_system.GS().continue_dialogue())
      {
        close_dialogue();
      }
    }

    // The skipped lines still set their details, unseen.
    public void request_skip_dialogue()
    {
      while (dialogue_resolution_system.GS().continue_dialogue(true))
      {
      }

      close_dialogue();
    }

    private void close_dialogue()
    {
      dialogue_resolution_system.GS().log_conversation_end();
      Prototype_GUI.GS().wipe_active_line();
      Conversation_UI_Controller.reset();
      Game_State_Machine.GS().fire_event(new game_state_machine_event(E_Game_State_Event_Type.DIALOGUE_LINE_CLOSED));
    }
  }
}
