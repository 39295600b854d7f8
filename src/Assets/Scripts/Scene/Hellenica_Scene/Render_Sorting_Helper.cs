using UnityEngine;

// Used to set the render sorting layer and order of a renderer
public class Render_Sorting_Helper : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        Renderer hold = gameObject.GetComponent<Renderer>();
        if (hold != null)
        {
            hold.sortingLayerName = m_sorting_layer;
            hold.sortingOrder = m_sorting_order;
        }
	}

    [SerializeField]
    private string m_sorting_layer;
    [SerializeField]
    private int m_sorting_order;
}
