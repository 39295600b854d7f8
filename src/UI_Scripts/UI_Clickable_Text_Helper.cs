/*
 * Maps a click on a UI Text to the index of the character under the pointer and passes it to the
 * nearest parent UI_Dialogue_Panel through on_text_click, or passes -1 when no character is hit.
 * The click goes from screen space to the rect's local space, then to a 0..1 position within the
 * rect, then to the text generator's centred coordinates. It is matched first to a line by height,
 * then to a character by horizontal extent, stepping over anything between '<' and '>'.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Clickable_Text_Helper : MonoBehaviour , IPointerClickHandler
{
    private UI_Dialogue_Panel m_listener;
    private Text m_text_ui;
    
    private const float C_VERTICAL_FUDGE = 3.0f;
    private const float C_HORIZONTAL_FUDGE = 0.0f;
    
    private void Awake()
    {
        // Both lookups happen once in Awake; if there is no Text component, clicks do nothing.
        m_listener = GetComponentInParent<UI_Dialogue_Panel>();
        m_text_ui = GetComponent<Text>();
    }

    public void OnPointerClick(PointerEventData data)
    {
        if(m_text_ui != null)
        {
            Vector2 pointer_click_position = data.position;
            Vector2 local_pos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_text_ui.rectTransform, pointer_click_position, data.pressEventCamera, out local_pos); // GUI Text position of mouse position

            // Get the rectangular bounding box of the text generator
            Vector3[] corners = new Vector3[4];
            m_text_ui.rectTransform.GetLocalCorners(corners);
            // GetLocalCorners returns bottom-left, top-left, top-right, bottom-right, so x runs
            // from 0 at the left edge to 1 at the right, and y from 0 at the top to 1 at the
            // bottom.
            Vector2 click_point_normalized = new Vector2((local_pos.x - corners[0].x) / (corners[2].x - corners[0].x), (local_pos.y - corners[1].y) / (corners[0].y - corners[1].y));

            // Now convert normalized local_pos to text_generator relative local_pos
            Rect text_generator_bounding_box = m_text_ui.cachedTextGenerator.rectExtents;
            // Recentres on the generator extents with y flipped to point up: a click at the rect's
            // centre maps to (0, 0), and one on the top edge to y = +height / 2.
            Vector2 text_space_click_position = new Vector2((click_point_normalized.x - 0.5f) * text_generator_bounding_box.width, 
                                                            -1.0f * (click_point_normalized.y - 0.5f) * text_generator_bounding_box.height);

            int performative_index = -1;
            UILineInfo[] lines = m_text_ui.cachedTextGenerator.GetLinesArray();
            UICharInfo[] chars = m_text_ui.cachedTextGenerator.GetCharactersArray();
            foreach (UILineInfo line in lines)
            {
                float line_top = line.topY; // downward is negative
                // A 3-unit margin on each side accepts clicks in the gaps between lines; the first
                // line in range wins.
                float line_bottom = line_top - line.height;

                // Check that y is within the line's height (sanity check)
                if (text_space_click_position.y >= line_bottom - C_VERTICAL_FUDGE &&
                    text_space_click_position.y <= line_top + C_VERTICAL_FUDGE)
                {
                    // If in here, we know we're on this line!

                    int line_end = chars.Length;
                    // The line ends at the smallest start index of any later line, or at the
                    // character count for the last line.
                    foreach (UILineInfo other_line in lines)
                    {
                        if (other_line.startCharIdx > line.startCharIdx && other_line.startCharIdx < line_end)
                        {
                            line_end = other_line.startCharIdx;
                        }
                    }

                    bool is_processing_performative = false;
                    // The index walks both the generator's characters and the raw text string, so
                    // the reported index counts positions in the text as written, tags included.
                    for (int i = line.startCharIdx;
                         i < chars.Length && i < m_text_ui.text.Length && i < line_end; 
                         i++)
                    {
                        // Characters from '<' through '>' are stepped over so markup can never be
                        // the hit.
                        if(is_processing_performative)
                        {
                            if(i < m_text_ui.text.Length && m_text_ui.text[i] == '>')
                            {
                                is_processing_performative = false;
                            }
                        }
                        else if(i < m_text_ui.text.Length && m_text_ui.text[i] == '<')
                        {
                            is_processing_performative = true;
                        }
                        else
                        {
                            if (text_space_click_position.x >= chars[i].cursorPos.x &&
                                text_space_click_position.x <= chars[i].cursorPos.x + chars[i].charWidth)
                            {
                                performative_index = i;
                                break;
                            }
                        }
                    }

                    // Stops after the first line in range, even if no character on it was hit.
                    break;
                }

            }

            // Called even when nothing was hit, with -1.
            m_listener.on_text_click(performative_index);
        }
    }
}
