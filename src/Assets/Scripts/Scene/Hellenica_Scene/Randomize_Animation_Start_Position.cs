/*
 * On each enable, restarts the named animator state at a random normalized time from 0 to 1.
 */
using UnityEngine;

public class Randomize_Animation_Start_Position : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private string m_animation_name;

    void OnEnable()
    {
        m_animator.Play(m_animation_name, -1, UnityEngine.Random.Range(0.0f, 1.0f));
    }
}
