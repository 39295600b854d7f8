/*
 * Keeps this object at a followed transform's position plus m_offset; set_target swaps the target
 * at runtime, and Awake caches this object's transform for Update.
 */
using UnityEngine;

public class Follow_Transform : MonoBehaviour {

    public void set_target(Transform t)
    {
        m_follow_target = t;
    }

    void Awake()
    {
        m_cached_transform = gameObject.transform;
    }

    // Update is called once per frame
    void Update () {
	    if (m_follow_target != null)
        {
            Vector3 new_position = m_follow_target.position;
            // Moves only after the target shifts over 0.001 units, so a changed m_offset shows
            // only once the target next moves.
            if (Vector3.Distance(new_position, m_last_position) > 0.001f)
            {
                m_cached_transform.position = new_position + m_offset;
                m_last_position = new_position;
            }
        }
	}
    [SerializeField]
    private Transform m_follow_target;
    [SerializeField]
    private Vector3 m_offset;

    private Transform m_cached_transform;

    private Vector3 m_last_position;
}
