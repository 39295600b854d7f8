/*
 * Forwards a pointer click on its object to the story map as a click on the node given to
 * initialize, which has to run before any click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_Story_Map_Clickable_Helper : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData data)
    {
        m_receiver.on_node_click(m_parameter);
    }

    private UI_Story_Map m_receiver;
    private UI_Story_Map_Node m_parameter;

    public void initialize(UI_Story_Map receiver, UI_Story_Map_Node parameter)
    {
        m_receiver = receiver;
        m_parameter = parameter;
    }
}
