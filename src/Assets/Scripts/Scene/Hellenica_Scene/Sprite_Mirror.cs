using UnityEngine;

// Attach to a game object to mirror transposed sprites
public class Sprite_Mirror : MonoBehaviour {

    private void Awake()
    {
        // If we don't have all of these, the component is pretty much useless anyways...
        if (m_source_renderer == null ||
            m_target_renderer == null)
        {
            Destroy(this);
        }
    }

    private void LateUpdate()
    {
        m_target_renderer.sprite = m_source_renderer.sprite;
    }

    [SerializeField]
    private SpriteRenderer m_source_renderer;
    [SerializeField]
    private SpriteRenderer m_target_renderer;

}
