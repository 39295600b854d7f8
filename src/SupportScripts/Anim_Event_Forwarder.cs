/*
 * Forwards string events that animation clips raise through anim_string_event on this object to an
 * assigned target; with no target they are ignored.
 */
using UnityEngine;
using System;

public abstract class Anim_Event_Forwarder_Target : MonoBehaviour
{
    public abstract void anim_string_event( string s );
}

public class Anim_Event_Forwarder : MonoBehaviour
{
    [SerializeField] private Anim_Event_Forwarder_Target m_target;

    void anim_string_event( String s )
    {
        if( m_target != null )
        {
            m_target.anim_string_event( s );
        }
    }

}
