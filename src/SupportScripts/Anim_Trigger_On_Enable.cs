/*
 * Each time the object is enabled, sets every listed trigger on its Animator in array order;
 * without an Animator nothing happens.
 */
using UnityEngine;

public class Anim_Trigger_On_Enable : MonoBehaviour
{
    [SerializeField] private string[] m_triggers;

    private void OnEnable( )
    {
        Animator animator = GetComponent<Animator>( );
        if( animator != null )
        {
            foreach( string trigger in m_triggers )
            {
                animator.SetTrigger( trigger );
            }
        }
    }
}
