/*
 * Exposes a camp level's inspector-assigned references through getters: a background prefab, a
 * block mesh and four character model objects. Nothing here sets or checks them, so an unassigned
 * slot comes back as null.
 */
using UnityEngine;

public class Camp_Scene : MonoBehaviour
{
    [SerializeField]
    private GameObject m_background_prefab;

    [SerializeField]
    private Block_Mesh_Level m_block_mesh;

    [SerializeField]
    private GameObject m_diona_model;
    [SerializeField]
    private GameObject m_nephele_model;
    [SerializeField]
    private GameObject m_brasidas_model;
    [SerializeField]
    private GameObject m_scylax_model;

    public GameObject get_background_prefab() { return m_background_prefab; }

    public Block_Mesh_Level get_block_mesh() { return m_block_mesh; }

    public GameObject get_diona_model() { return m_diona_model; }
    public GameObject get_nephele_model() { return m_nephele_model; }
    public GameObject get_brasidas_model() { return m_brasidas_model; }
    public GameObject get_scylax_model() { return m_scylax_model; }
}
