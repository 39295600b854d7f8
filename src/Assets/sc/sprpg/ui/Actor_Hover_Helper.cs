/*
 * Pointer handler on an actor's child object. During combat planning, hovering outlines the
 * actor's model and tells Combat_Path_UI. Drags, drag ends and clicks go to
 * Combat_Path_Control_System.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace N_combat_path
{
using control = N_control;
using game = N_game;

public class Actor_Hover_Helper :
	MonoBehaviour, IDragHandler, IEventSystemHandler, IEndDragHandler, IPointerEnterHandler,
	IPointerExitHandler, IPointerClickHandler
{
	private Actor m_actor;

	private void Start()
	{
		// Looked up in parents at Start; if none is found, hover does nothing and clicks pass a
		// null actor.
		m_actor = GetComponentInParent<Actor>();
	}

	public void OnPointerEnter(PointerEventData event_data)
	{
		if (m_actor != null && game.Game_State_Machine.GS().is_in_combat_planning())
		{
			Combat_Path_UI.GS().hover_actor(m_actor);
			Actor_Model actor_model = m_actor.get_model();
			if (actor_model != null)
			{
				actor_model.set_outline(Actor_Model.E_Outline_Type.EOT_Hovered, true);
			}
		}
	}

	public void OnDrag(PointerEventData event_data)
	{
		Combat_Path_Control_System.GS().process_input_event(
			event_data.position, event_data.delta, control.E_Input_Event.EIE_Drag
		);
	}

	public void OnEndDrag(PointerEventData event_data)
	{
		Combat_Path_Control_System.GS().process_input_event(
			event_data.position, event_data.delta, control.E_Input_Event.EIE_DragEnd
		);
	}

	/// <summary>
	/// Unlike enter, exit does not check for combat planning, so an outline set earlier is still
	/// cleared.
	/// </summary>
	public void OnPointerExit(PointerEventData event_data)
	{
		if (m_actor != null)
		{
			Combat_Path_UI.GS().unhover_actor(m_actor);
			Actor_Model actor_model = m_actor.get_model();
			if (actor_model != null)
			{
				actor_model.set_outline(Actor_Model.E_Outline_Type.EOT_Hovered, false);
			}
		}
	}

    public void OnPointerClick(PointerEventData event_data)
    {
		Combat_Path_Control_System.GS().process_input_event(
			control.E_Input_Event.EIE_Click, m_actor, null
		);
    }
}
}
