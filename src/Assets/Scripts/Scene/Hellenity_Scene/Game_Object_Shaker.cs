using UnityEngine;

// Attach this to a GameObject to make it shake...
[ExecuteInEditMode]    		
public class Game_Object_Shaker : MonoBehaviour
{
    public float m_magnitude = 0.0f;    // How big is the shake?
    public float m_damping = 0.0f;      // In what way will the shake decay over time?
    public bool m_constrain_x = false;
    public bool m_constrain_y = false;
    public bool m_constrain_z = false;

    // Apply the shake after every update
    void LateUpdate()
    {
        // Calculate shake offset
        Vector3 new_offset = Vector3.zero;
        if (m_magnitude > 0.001f)
        { 
            new_offset.x = (m_constrain_x == true) ? 0.0f : Random.Range(-1.0f, 1.0f) * m_magnitude;
            new_offset.y = (m_constrain_y == true) ? 0.0f : Random.Range(-1.0f, 1.0f) * m_magnitude;
            new_offset.z = (m_constrain_z == true) ? 0.0f : Random.Range(-1.0f, 1.0f) * m_magnitude;

            new_offset = Vector3.Lerp(m_previous_offset, new_offset, 1.0f - m_damping);

            // Remove old offset, add new offset
            Transform cached_tranform = transform;
            Vector3 original_position = cached_tranform.localPosition - m_previous_offset;
            cached_tranform.localPosition = original_position + new_offset;

            // Update cached offset
            m_previous_offset = new_offset;
        }
        else
        {
            // Remove the last offset once the shake has ended
            transform.localPosition -= m_previous_offset;
            m_previous_offset = Vector3.zero;
        }
    }

    private Vector3 m_previous_offset = Vector3.zero;

}
