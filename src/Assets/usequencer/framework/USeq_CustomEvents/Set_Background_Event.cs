/*
 * When fired in play mode, makes one background under the cinematic camera active. Each
 * Background_Controller beneath the camera is enabled if its name contains the prefab's name and
 * disabled otherwise. If none matched, a new instance of m_background_prefab is created and
 * parented to the camera.
 */
using UnityEngine;
using WellFired;
using N_combat_path;

[USequencerFriendlyName("Set Background")]
[USequencerEvent("Hellenica/Camera/Set Background")]
[USequencerEventHideDuration]
public class Set_Background_Event : USEventBase
{
    [SerializeField] private GameObject m_background_prefab;

    public Set_Background_Event()
    {
    }

    public override void FireEvent()
    {
        if(Application.isPlaying)
        {
            Camera v_cinematic_camera = Camera_Controller.GS().get_cinematic_camera();

            if(v_cinematic_camera != null)
            {
                Background_Controller[] v_bg_controllers = v_cinematic_camera.gameObject.GetComponentsInChildren<Background_Controller>();
                bool v_found = false;

                foreach(Background_Controller v_bg_controller in v_bg_controllers)
                {
                    // Matching uses Contains, so an instance whose name has Unity's "(Clone)"
                    // suffix still matches on later fires.
                    if(v_bg_controller.name.Contains(m_background_prefab.name))
                    {
                        v_bg_controller.gameObject.SetActive(true);
                        v_found = true;
                    }
                    else
                    {
                        v_bg_controller.gameObject.SetActive(false);
                    }
                }
                // Once a match is found, no new instance is created.
                if(v_found) return;

                GameObject v_instance = GameObject.Instantiate<GameObject>(m_background_prefab);
                // With worldPositionStays set to false, the prefab keeps its own local transform
                // relative to the camera.
                v_instance.transform.SetParent(v_cinematic_camera.transform, false);
            }
        }
    }

    public override void ProcessEvent(float time)
    {

    }
}
