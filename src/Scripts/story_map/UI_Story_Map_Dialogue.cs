/*
 * Fills the story map's dialogue area, which has separate combat path and social hub panels, each
 * with its own speaker, text and button. Each setter takes a type that picks which panel's fields
 * it writes, defaulting to the combat path panel. set_dialogue_type then shows that panel and
 * hides the other one. Both buttons start hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Story_Map_Dialogue : MonoBehaviour
{
    /// <summary>
    /// Only ESMDT_Combat_Path and ESMDT_Social_Hub are acted on; for any other value, the setters
    /// leave both panels' fields unchanged.
    /// </summary>
    public enum E_Story_Map_Dialogue_Type { ESMDT_INVALID = -1, ESMDT_Combat_Path, ESMDT_Social_Hub, ESMDT_COUNT }

    [SerializeField]
    private GameObject m_combat_path_dialogue;
    [SerializeField]
    private GameObject m_social_hub_dialogue;

    [SerializeField]
    private GameObject m_button;
    [SerializeField]
    private Text m_button_text;
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private Text m_speaker;

    [SerializeField]
    private GameObject m_button_SH_only;
    [SerializeField]
    private Text m_button_text_SH_only;
    [SerializeField]
    private Text m_text_SH_only;
    [SerializeField]
    private Text m_speaker_SH_only;

    [SerializeField]
    private GameObject m_DionaPortrait;
    [SerializeField]
    private GameObject m_NephelePortrait;
    [SerializeField]
    private GameObject m_CastorPortrait;
    [SerializeField]
    private GameObject m_PlatoPortrait;

    private void Awake()
    {
        m_button.SetActive(false);
        m_button_SH_only.SetActive(false);
    }

    public void set_dialogue_type(E_Story_Map_Dialogue_Type type)
    {
        if (type == E_Story_Map_Dialogue_Type.ESMDT_Combat_Path)
        {
            m_combat_path_dialogue.SetActive(true);
            m_social_hub_dialogue.SetActive(false);
        }
        else if (type == E_Story_Map_Dialogue_Type.ESMDT_Social_Hub)
        {
            m_combat_path_dialogue.SetActive(false);
            m_social_hub_dialogue.SetActive(true);
        }
    }

    /// <summary>
    /// The portrait choice ignores type. Each of the four names in the cases below shows its own
    /// portrait and hides the rest. Any other name, null included, hides all four.
    /// </summary>
    public void set_speaker(string speaker_name, E_Story_Map_Dialogue_Type type = E_Story_Map_Dialogue_Type.ESMDT_Combat_Path)
    {
        if (type == E_Story_Map_Dialogue_Type.ESMDT_Combat_Path)
        {
            m_speaker.text = speaker_name;
        }
        else if (type == E_Story_Map_Dialogue_Type.ESMDT_Social_Hub)
        {
            m_speaker_SH_only.text = speaker_name;
        }

        switch (speaker_name)
        {
            case "Diona":
                m_DionaPortrait.SetActive(true);
                m_NephelePortrait.SetActive(false);
                m_CastorPortrait.SetActive(false);
                m_PlatoPortrait.SetActive(false);
                break;
            case "Nephele":
                m_DionaPortrait.SetActive(false);
                m_NephelePortrait.SetActive(true);
                m_CastorPortrait.SetActive(false);
                m_PlatoPortrait.SetActive(false);
                break;
            case "Castor":
                m_DionaPortrait.SetActive(false);
                m_NephelePortrait.SetActive(false);
                m_CastorPortrait.SetActive(true);
                m_PlatoPortrait.SetActive(false);
                break;
            case "Plato":
                m_DionaPortrait.SetActive(false);
                m_NephelePortrait.SetActive(false);
                m_CastorPortrait.SetActive(false);
                m_PlatoPortrait.SetActive(true);
                break;
            default:
                m_DionaPortrait.SetActive(false);
                m_NephelePortrait.SetActive(false);
                m_CastorPortrait.SetActive(false);
                m_PlatoPortrait.SetActive(false);
                break;
        }
    }

    public void set_text(string text, E_Story_Map_Dialogue_Type type = E_Story_Map_Dialogue_Type.ESMDT_Combat_Path)
    {
        if (type == E_Story_Map_Dialogue_Type.ESMDT_Combat_Path)
        {
            m_text.text = text;
        }
        else if (type == E_Story_Map_Dialogue_Type.ESMDT_Social_Hub)
        {
            m_text_SH_only.text = text;
        }
    }

    /// <summary>
    /// The label is written even when the button is hidden; callers pass an empty string then.
    /// </summary>
    public void set_button_enabled(bool value, string text = "", E_Story_Map_Dialogue_Type type = E_Story_Map_Dialogue_Type.ESMDT_Combat_Path)
    {
        if (type==E_Story_Map_Dialogue_Type.ESMDT_Combat_Path)
        {
            m_button.SetActive(value);
            m_button_text.text = text;
        }
        else if (type == E_Story_Map_Dialogue_Type.ESMDT_Social_Hub)
        {
            m_button_SH_only.SetActive(value);
            m_button_text_SH_only.text = text;
        }
    }
}
