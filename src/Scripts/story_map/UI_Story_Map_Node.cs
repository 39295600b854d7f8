/*
 * Abstract base for story map nodes: holds the level id set in the inspector and declares the
 * calls the map uses to build, walk and highlight its node graph.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UI_Story_Map_Node : MonoBehaviour
{
    [SerializeField]
    protected string m_level_id;

    public abstract void initialize(UI_Story_Map map);

    public abstract bool get_is_initialized();

    public abstract List<UI_Story_Map_Connection> get_outgoing_connections();

    public string get_level_id()
    {
        return m_level_id;
    }

    public abstract void set_active(bool value);

    public abstract void set_selected(bool value);
}
