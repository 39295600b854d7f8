/*
 * Each frame until linked, gives this object's renderer the default sprite material from
 * Effects_Controller.GS(), waiting while GS() returns null. With no renderer it stops at once.
 * Re-enabling the component starts the wait again.
 */
using UnityEngine;

namespace N_combat_path
{
    public class Effects_Controller_Linker : MonoBehaviour
    {
        private bool m_is_linked;

        private void OnEnable()
        {
            m_is_linked = false;
        }

        private void Update()
        {
            if (!m_is_linked)
            {
                if (GetComponent<Renderer>() == null)
                {
                    m_is_linked = true;
                    return;
                }

                if(Effects_Controller.GS() != null)
                {
                    GetComponent<Renderer>().sharedMaterial = Effects_Controller.GS().get_default_sprite_material();
                    m_is_linked = true;
                }
            }
        }
    }
}
