/*
 * Shows a speaker name and a line of dialogue, revealing the line one character at a time and
 * highlighting glossary terms the player can click. set_dialogue_text prepares each line: it cuts
 * the line at any "XXX", wraps recognised glossary words in colour tags and records their
 * positions. It then either shows everything at once or hides the whole string behind an invisible
 * colour. Update uncovers one more character each time the per-character timer runs out, carrying
 * rich-text tags across the visible/hidden boundary. Its dirty flag also pushes the name, text and
 * button visibility to the UI. A click either finishes the reveal early or goes to a delegate set
 * by the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UI_Dialogue_Panel : MonoBehaviour
{
    /// <summary>
    /// Wrapped around the whole highlighted line. Both are empty here, but their lengths are still
    /// added into the glossary index offsets.
    /// </summary>
    [System.NonSerialized]
    private readonly string LINE_PREFIX = string.Empty;
    [System.NonSerialized]
    private readonly string LINE_SUFFIX = string.Empty;

    /// <summary>
    /// VIS_COLOR_TAG and INVIS_COLOR_TAG are the same strings as HIGHLIGHT_PREFIX and
    /// INVIS_HIGHLIGHT_PREFIX, so replacing one with the other makes hidden glossary highlights
    /// visible. All four are 17 characters long, so the swap never shifts indices.
    /// </summary>
    [System.NonSerialized]
    private readonly string VIS_COLOR_TAG = "<color=#8F270EFF>";

    [System.NonSerialized]
    private readonly string HIGHLIGHT_PREFIX = "<color=#8F270EFF>";
    [System.NonSerialized]
    private readonly string HIGHLIGHT_SUFFIX = "</color>";

    [System.NonSerialized]
    private readonly string INVIS_COLOR_TAG = "<color=#00000001>";

    [System.NonSerialized]
    private readonly string INVIS_HIGHLIGHT_PREFIX = "<color=#00000001>";
    [System.NonSerialized]
    private readonly string INVIS_HIGHLIGHT_SUFFIX = "</color>";

    /// <summary>
    /// Opens the span that hides text not yet revealed; INVIS_SUFFIX closes it.
    /// </summary>
    [System.NonSerialized]
    private readonly string INVIS_PREFIX = "<color=#00000000>";
    [System.NonSerialized]
    private readonly string INVIS_SUFFIX = "</color>";

    /// <summary>
    /// Characters that end a tag's name, used to cut "color" out of "&lt;color=...&gt;" or
    /// "&lt;/color&gt;".
    /// </summary>
    [System.NonSerialized]
    private readonly char[] tag_delimiters = {'=','>'};

    /// <summary>
    /// Word boundaries for glossary matching. Underscore is not among them, so a multi-word entry
    /// written with underscores is matched as one word and only later shown with spaces.
    /// </summary>
    [System.NonSerialized]
    private readonly char[] delimiters = {
        ' ', '-', '—', '.', '!', '?', ',', ';', '\'', '\n', '\'',
        '*', '(', ')', '[', ']', '<', '>', '"',
    };

    [SerializeField]
    private GameObject m_root_object;

    [SerializeField]
    private UI_Slide_Panel m_slide_panel;

    [SerializeField]
    private Text m_speaker_text_ui;

    [SerializeField]
    private Text m_dialogue_text_ui;

    [SerializeField]
    private GameObject m_button_go;

    [SerializeField]
    private GameObject m_confirm_button_go;

    [SerializeField]
    private GameObject m_cancel_button_go;

    [SerializeField]
    private UI_Glossary_Panel m_glossary_panel;

    [SerializeField]
    private AudioClip m_soundFX_text_change;

    [SerializeField]
    private N_game.Sound_Manager_Anim_Event_Helper m_audio_event_helper;

    /// <summary>
    /// Set when the name, text or enabled state changes. Update then pushes them, along with button
    /// visibility, to the UI and clears the flag.
    /// </summary>
    private bool m_dirty;
    private bool m_enabled;

    private string m_speaker_name;

    private string m_dialogue_text;
    private string m_highlighted_dialogue_text;
    /// <summary>
    /// The string actually shown: the highlighted text with its unrevealed tail wrapped in the
    /// invisible colour.
    /// </summary>
    private string m_revealed_text;

    /// <summary>
    /// Tags opened so far in the revealed part, oldest first, and their closing tags, newest first.
    /// Together with INVIS_PREFIX they form m_intermediate_tokens, the splice inserted after the
    /// last revealed character.
    /// </summary>
    private string m_opened_tag_text;
    private string m_closing_tag_text;
    private string m_intermediate_tokens;
    /// <summary>
    /// Milliseconds left before the next character shows.
    /// </summary>
    private float m_character_reveal_timer;
    /// <summary>
    /// Index into m_highlighted_dialogue_text of the next character to reveal; a value at or past
    /// its length means the reveal is done.
    /// </summary>
    private int m_character_index_to_reveal;

    /// <summary>
    /// Milliseconds per character for speeds 0 to 4, where 0 shows the text at once. Update reveals
    /// at most one character per frame and resets the timer instead of carrying the overshoot. At
    /// 60 fps, speed 2 (20 ms) therefore reveals a character every second frame and speed 3 (10 ms)
    /// one per frame.
    /// </summary>
    private static readonly float[] C_REVEAL_TIMES_PER_CHARACTER = 
    { 80.0f, 40.0f, 20.0f, 10.0f, 0.0f};
    /// <summary>
    /// Static, so the chosen text speed is shared by every panel. The index must stay within 0 to 4
    /// or get_reveal_time throws.
    /// </summary>
    private static int m_current_reveal_time_index = 2;


    public static int get_text_speed()
    {
        return m_current_reveal_time_index;
    }

    public static void set_text_speed(int index)
    {
        m_current_reveal_time_index = index;
    }

    private float get_reveal_time()
    {
        return C_REVEAL_TIMES_PER_CHARACTER[m_current_reveal_time_index];
    }

    public delegate void click_delegate();

    private click_delegate m_on_frame_click_delegate;
    private click_delegate m_on_text_click_delegate;

    private click_delegate m_on_skip_click_delegate;
    private click_delegate m_on_button_click_delegate;
    private click_delegate m_on_confirm_button_click_delegate;
    private click_delegate m_on_cancel_button_click_delegate;

    /// <summary>
    /// Glossary words found in the current line. Once set_dialogue_text has finished, their indices
    /// point into m_highlighted_dialogue_text.
    /// </summary>
    [System.NonSerialized]
    private List<Glossary_Entry_Appearance> m_glossary_entry_appearances;

    [SerializeField]
    private bool m_should_perform_glossary_entry_processing = true;

    /// <summary>
    /// end_index is exclusive, because on_text_click tests start_index &lt;= i &lt; end_index.
    /// </summary>
    private struct Glossary_Entry_Appearance
    {
        public string entry;
        public int start_index;
        public int end_index;

        public Glossary_Entry_Appearance(string entry, int start, int end)
        {
            this.entry = entry;
            this.start_index = start;
            this.end_index = end;
        }
    }

    /// <summary>
    /// Hides the root and every button at load; Update later shows each button only while its
    /// delegate is set.
    /// </summary>
    private void Awake()
    {
        m_dialogue_text_ui.supportRichText = true;
        m_glossary_entry_appearances = new List<
          Glossary_Entry_Appearance>();

        m_root_object.SetActive(false);

        if (m_button_go != null)
            m_button_go.SetActive(false);

        if (m_confirm_button_go != null)
            m_confirm_button_go.SetActive(false);

        if (m_cancel_button_go != null)
            m_cancel_button_go.SetActive(false);

        m_revealed_text = string.Empty;

        m_opened_tag_text = string.Empty;
        m_closing_tag_text = string.Empty;
        m_intermediate_tokens = string.Empty;
    }

    /// <summary>
    /// The name is stored upper-cased, and the comparison is made against that stored value.
    /// </summary>
    public void set_speaker_name(string name)
    {
        if (m_speaker_name != name)
        {
            m_speaker_name = name.ToUpper();
            m_dirty = true;
        }
    }

    /// <summary>
    /// Rebuilds all reveal state for a new line, replacing any reveal still in progress.
    /// </summary>
    public void set_dialogue_text(string text)
    {
        int highlight_len = HIGHLIGHT_PREFIX.Length + HIGHLIGHT_SUFFIX.Length;

        // play clip
        {
            m_audio_event_helper.play_clip(m_soundFX_text_change);
        }

        // Reading the timer here also picks the path below: a speed of 0 makes it 0 and shows the
        // whole line at once.
        m_character_reveal_timer = get_reveal_time();

        m_glossary_entry_appearances.Clear();

        {
            // Everything from the first "XXX" onward is dropped.
            if (text.Contains("XXX"))
                text = text.Substring(0, text.IndexOf("XXX"));

            m_highlighted_dialogue_text = text;

            // Scans backward from the end, with end marking where the current word stops, so each
            // delimiter closes off the word after it. For "a foo", the space at index 1 yields
            // "foo" (2 to 5), then index 0 yields "a".
            int cursor = text.Length;
            int end = text.Length;

            if (m_should_perform_glossary_entry_processing)
            {
                while (cursor > 0)
                {
                    cursor--;
                    string appearance = null;
                    // No delimiter sits before the first word, so it starts at 0 unless the text
                    // itself begins with a delimiter.
                    if (cursor == 0)
                    {
                        if (!is_delimiter(text[0]))
                            appearance = text.Substring(cursor, end - cursor);
                        else
                            appearance = text.Substring(cursor + 1, end - cursor - 1);
                    }
                    else if (is_delimiter(text[cursor]))
                    {
                        appearance = text.Substring(cursor + 1, end - cursor - 1);
                    }

                    if (appearance != null)
                    {
                        if (glossary_system.GS().contains_entry(appearance))
                        {
                            int start = cursor + 1;
                            if (cursor == 0 && !is_delimiter(text[cursor]))
                                start = cursor;

                            m_glossary_entry_appearances.Add(
                              new Glossary_Entry_Appearance(appearance,
                                                            start, end));

                            // Inserting the suffix at end before the prefix at start keeps start
                            // valid, because start comes before end. Scanning backward keeps the
                            // indices of earlier words valid as well.
                            m_highlighted_dialogue_text =
                              m_highlighted_dialogue_text.Insert(
                                end, INVIS_HIGHLIGHT_SUFFIX);

                            m_highlighted_dialogue_text =
                              m_highlighted_dialogue_text.Insert(
                                start, INVIS_HIGHLIGHT_PREFIX);
                        }
                        // Reset at every delimiter, matched or not, so the next word ends at this
                        // delimiter.
                        end = cursor;
                    }
                }

                // Moves each stored index from the raw text to the highlighted text. The list runs
                // last word first, so entry i has Count - i - 1 highlighted words before it. Each
                // of those adds 25 characters (17 prefix, 8 suffix), and the entry's own
                // 17-character prefix is added too. For "a foo bar" with both words matched, foo
                // becomes 19 to 22 and bar 48 to 51.
                for (int i = m_glossary_entry_appearances.Count - 1; i >= 0; i--)
                {
                    int start = LINE_PREFIX.Length + m_glossary_entry_appearances[i].start_index +
                                HIGHLIGHT_PREFIX.Length +
                                ((m_glossary_entry_appearances.Count - i - 1) * (highlight_len));

                    int end2 = LINE_PREFIX.Length + m_glossary_entry_appearances[i].end_index +
                                HIGHLIGHT_PREFIX.Length +
                                ((m_glossary_entry_appearances.Count - i - 1) * (highlight_len));

                    m_glossary_entry_appearances[i] =
                      new Glossary_Entry_Appearance(
                        m_glossary_entry_appearances[i].entry, start, end2);
                }
            }

            // Underscores become spaces only after matching; this swap keeps the length, so the
            // stored indices still hold.
            m_highlighted_dialogue_text = m_highlighted_dialogue_text.Replace('_', ' ');
            m_highlighted_dialogue_text = LINE_PREFIX +
              m_highlighted_dialogue_text + LINE_SUFFIX;

            // Speed 0: show everything now, with highlights visible, and set the index to the end
            // so no reveal runs.
            if (m_character_reveal_timer == 0.0f)
            {
                m_revealed_text = m_highlighted_dialogue_text.Replace(
                  INVIS_COLOR_TAG, VIS_COLOR_TAG);
                m_character_index_to_reveal = m_revealed_text.Length;
            }
            else
            {
                // Otherwise the whole line starts hidden. m_intermediate_tokens is set to the
                // INVIS_PREFIX added at the front, so the first reveal step removes it.
                m_revealed_text = INVIS_PREFIX + m_highlighted_dialogue_text +
                    INVIS_SUFFIX;

                m_intermediate_tokens = INVIS_PREFIX;
                m_character_index_to_reveal = 0;
            }

            m_dirty = true;
        }
    }

    public bool is_enabled()
    {
        return m_root_object.activeSelf;
    }

    public void set_frame_click_delegate(click_delegate func)
    {
        m_on_frame_click_delegate = func;
    }

    public void set_text_click_delegate(click_delegate func)
    {
        m_on_text_click_delegate = func;
    }

    public void set_skip_click_delegate(click_delegate func)
    {
        m_on_skip_click_delegate = func;
    }

    public void set_button_click_delegate(click_delegate func)
    {
        m_on_button_click_delegate = func;
    }

    public void set_confirm_button_click_delegate(click_delegate func)
    {
        m_on_confirm_button_click_delegate = func;
    }

    public void set_cancel_button_click_delegate(click_delegate func)
    {
        m_on_cancel_button_click_delegate = func;
    }

    /// <summary>
    /// Acts only on a real change. Disabling clears all text state and either slides the panel in
    /// or, without a slide panel, hides the root at once.
    /// </summary>
    public void set_enabled(bool enable)
    {
        if (m_enabled != enable)
        {
            m_enabled = enable;

            if (m_enabled)
            {
                m_root_object.SetActive(true);

                if (m_slide_panel != null)
                    m_slide_panel.slide_out();
            }
            else
            {
                m_opened_tag_text = string.Empty;
                m_intermediate_tokens = string.Empty;
                m_closing_tag_text = string.Empty;
                m_revealed_text = string.Empty;
                m_highlighted_dialogue_text = string.Empty;

                if (m_slide_panel != null)
                    m_slide_panel.slide_in();
                else
                    m_root_object.SetActive(false);
            }

            m_dirty = true;
        }
    }

    /// <summary>
    /// A click during a reveal only finishes it, and the delegate runs on a later click. This
    /// relies on complete_text_animation setting the index to a length equal to the highlighted
    /// text's length.
    /// </summary>
    public void on_frame_click()
    {
        if (m_character_index_to_reveal < m_highlighted_dialogue_text.Length)
        {
            complete_text_animation();
        }
        else if (m_on_frame_click_delegate != null)
        {
            m_on_frame_click_delegate();
        }

        if (m_glossary_panel != null)
            m_glossary_panel.hide();
    }

    /// <summary>
    /// character_index is compared with the stored glossary ranges, which count tag characters. A
    /// hit shows the definition, counts as reading it, and skips the reveal and delegate handling.
    /// </summary>
    public void on_text_click(int character_index)
    {
        bool clicked_on_glossary = false;

        if (m_glossary_panel != null)
        {
            foreach (Glossary_Entry_Appearance entry in m_glossary_entry_appearances)
            {
                if (character_index >= entry.start_index &&
                    character_index < entry.end_index)
                {
                    m_glossary_panel.show_entry(entry.entry);

                    N_game.Game_Achievements.on_read_glossary_entry();

                    clicked_on_glossary = true;
                    break;
                }
            }
        }

        if (!clicked_on_glossary)
        {
            if (m_character_index_to_reveal < m_highlighted_dialogue_text.Length)
            {
                complete_text_animation();
            }
            else if (m_on_text_click_delegate != null)
            {
                m_on_text_click_delegate();
            }

            if (m_glossary_panel != null)
                m_glossary_panel.hide();
        }
    }

    /// <summary>
    /// Each button handler acts only if its delegate is set, and it finishes the reveal before
    /// calling the delegate.
    /// </summary>
    public void on_button_click()
    {
        if (m_on_button_click_delegate != null)
        {
            complete_text_animation();
            m_on_button_click_delegate();
        }
    }

    public void on_confirm_button_click()
    {
        if (m_on_confirm_button_click_delegate != null)
        {
            complete_text_animation();
            m_on_confirm_button_click_delegate();
        }
    }

    public void on_cancel_button_click()
    {
        if (m_on_cancel_button_click_delegate != null)
        {
            complete_text_animation();
            m_on_cancel_button_click_delegate();
        }
    }

    public void on_skip_click()
    {
        if (m_on_skip_click_delegate != null)
        {
            complete_text_animation();
            m_on_skip_click_delegate();
        }
    }

    /// <summary>
    /// Finishes hiding: deactivates the root and tells Conversation_UI_Controller that this panel
    /// is hidden.
    /// </summary>
    public void animation_complete_hide_root()
    {
        m_root_object.SetActive(false);
        Conversation_UI_Controller.on_dialogue_panel_hidden(this);
    }

    private void Update()
    {
        // Applies pending changes once: text, speaker, each button shown exactly while its
        // delegate is set, and the glossary panel hidden.
        if (m_dirty)
        {
            if (!m_enabled)
                if (m_glossary_panel != null)
                    m_glossary_panel.hide();

            if (m_speaker_text_ui != null)
            {
                m_speaker_text_ui.text = m_speaker_name;
            }

            m_dialogue_text_ui.text = m_revealed_text;

            if (m_button_go != null)
            {
                if (m_on_button_click_delegate != null &&
                    m_button_go.activeSelf == false)
                {
                    m_button_go.SetActive(true);
                }
                else if (m_on_button_click_delegate == null &&
                    m_button_go.activeSelf == true)
                {
                    m_button_go.SetActive(false);
                }
            }

            if (m_confirm_button_go != null)
            {
                if (m_on_confirm_button_click_delegate != null &&
                    m_confirm_button_go.activeSelf == false)
                {
                    m_confirm_button_go.SetActive(true);
                }
                else if (m_on_confirm_button_click_delegate == null &&
                    m_confirm_button_go.activeSelf == true)
                {
                    m_confirm_button_go.SetActive(false);
                }
            }

            if (m_cancel_button_go != null)
            {
                if (m_on_cancel_button_click_delegate != null &&
                    m_cancel_button_go.activeSelf == false)
                {
                    m_cancel_button_go.SetActive(true);
                }
                else if (m_on_cancel_button_click_delegate == null &&
                    m_cancel_button_go.activeSelf == true)
                {
                    m_cancel_button_go.SetActive(false);
                }
            }

            if (m_glossary_panel != null)
                m_glossary_panel.hide();

            m_dirty = false;
        }

        if (m_highlighted_dialogue_text != null &&
            m_highlighted_dialogue_text.Length > 0 && m_character_index_to_reveal <
              m_highlighted_dialogue_text.Length)
        {
            // Counts down in milliseconds while characters remain.
            m_character_reveal_timer -= (1.0f * 1000.0f) * Time.deltaTime;

            if (m_character_reveal_timer < 0.0f)
            {
                // Strips the previous splice so that m_revealed_text matches
                // m_highlighted_dialogue_text up to the reveal index.
                m_revealed_text = m_revealed_text.Replace(
                  m_intermediate_tokens, string.Empty);

                char next_char = m_highlighted_dialogue_text[
                  m_character_index_to_reveal];

                // Tags are consumed whole without waiting, so each tick reveals one visible
                // character. Tags must be well nested, because a closing tag is matched against
                // the most recently opened one.
                while (next_char == '<')
                {
                    int close_token_index =
                      m_highlighted_dialogue_text.IndexOf('>',
                        m_character_index_to_reveal);

                    int close_token_len =
                      close_token_index - m_character_index_to_reveal + 1;

                    string token = m_highlighted_dialogue_text.Substring(
                        m_character_index_to_reveal,
                        close_token_len);

                    int tag_index = token.IndexOfAny(tag_delimiters);

                    // Cuts the tag name: "<color=#...>" gives "color", while "</color>" gives
                    // "/color", whose slash is dropped below.
                    string tag = token.Remove(tag_index);
                    tag = tag.Substring(1);

                    if (m_character_index_to_reveal + 1 <
                        m_highlighted_dialogue_text.Length &&
                        m_highlighted_dialogue_text[
                          m_character_index_to_reveal + 1] == '/')
                    {
                        m_character_index_to_reveal += token.Length;
                        tag = tag.Substring(1);

                        // closing_index - 2 is the "<" of "</name>" in the closing list, and the
                        // removal runs to the next ">".
                        int closing_index =
                          m_closing_tag_text.IndexOf(tag);

                        m_closing_tag_text = m_closing_tag_text.Remove(
                          closing_index - 2,
                            m_closing_tag_text.IndexOf('>',
                              closing_index) -
                              (closing_index - 2) + 1);

                        // The matching open tag is the last one opened, so it is removed from its
                        // "<" to the end of the list.
                        closing_index = m_opened_tag_text.LastIndexOf(tag);

                        m_opened_tag_text = m_opened_tag_text.Remove(
                          closing_index - 1,
                            m_opened_tag_text.LastIndexOf('>') -
                              (closing_index - 1) + 1);
                    }
                    else
                    {
                        // A hidden glossary highlight becomes visible as soon as it is reached;
                        // the swap does not change the length.
                        if (token.Equals (INVIS_COLOR_TAG))
                        {
                            string tmp_string = m_revealed_text.Remove(
                                m_character_index_to_reveal,
                                INVIS_COLOR_TAG.Length);
                            string tmp_string2 = tmp_string.Insert(
                                m_character_index_to_reveal, VIS_COLOR_TAG);
                            m_revealed_text = tmp_string2;
                        }

                        // An opening tag is appended to the open list and prepended to the closing
                        // list, which keeps the closing tags in reverse order.
                        m_character_index_to_reveal += token.Length;
                        m_opened_tag_text += token;
                        m_closing_tag_text = "</" + tag + ">" +
                          m_closing_tag_text;
                    }

                    if (m_character_index_to_reveal <
                      m_highlighted_dialogue_text.Length)
                    {
                        next_char = m_highlighted_dialogue_text[
                          m_character_index_to_reveal];
                    }
                    else
                    {
                        // A tag at the very end leaves only the trailing INVIS_SUFFIX past the
                        // index, so that suffix is cut off.
                        if (m_character_index_to_reveal ==
                          m_highlighted_dialogue_text.Length)
                        {
                            m_revealed_text = m_revealed_text.Remove(
                              m_character_index_to_reveal);
                        }
                        break;
                    }
                }

                if (m_character_index_to_reveal <
                  m_highlighted_dialogue_text.Length)
                {
                    // The splice goes after the character being revealed: close the open tags,
                    // start the invisible span, then reopen the same tags. The rest stays hidden
                    // but keeps its formatting; for plain text the splice is just INVIS_PREFIX.
                    m_intermediate_tokens = m_closing_tag_text + INVIS_PREFIX +
                      m_opened_tag_text;
                    if (m_character_index_to_reveal + 1 <
                      m_highlighted_dialogue_text.Length)
                    {
                        m_revealed_text = m_revealed_text.Insert(
                            m_character_index_to_reveal + 1,
                              m_intermediate_tokens);
                    }
                    else
                    {
                        m_revealed_text += m_intermediate_tokens;
                    }

                    m_character_index_to_reveal++;

                    // Once the last character is shown, everything past it is removed, whether
                    // splice or trailing INVIS_SUFFIX.
                    if (m_character_index_to_reveal ==
                      m_highlighted_dialogue_text.Length)
                    {
                        m_revealed_text = m_revealed_text.Remove(
                          m_character_index_to_reveal);
                    }
                }

                // The timer is reset rather than carried over, which caps the pace at one
                // character per frame.
                m_character_reveal_timer = get_reveal_time();
            }

            m_dialogue_text_ui.text = m_revealed_text;
        }
    }

    /// <summary>
    /// Shows the full line with visible highlights and clears the tag state. The index becomes the
    /// full length, which equals the highlighted length because the colour swap keeps length.
    /// </summary>
    private void complete_text_animation()
    {
        m_revealed_text = m_highlighted_dialogue_text;
        m_revealed_text = m_revealed_text.Replace(INVIS_COLOR_TAG, VIS_COLOR_TAG);
        m_dialogue_text_ui.text = m_revealed_text;

        m_opened_tag_text = string.Empty;
        m_intermediate_tokens = string.Empty;
        m_closing_tag_text = string.Empty;
        m_character_index_to_reveal = m_revealed_text.Length;
    }

    private bool is_delimiter(char c)
    {
        for (int i = 0; i < delimiters.Length; i++)
        {
            if (c == delimiters[i])
            {
                return true;
            }
        }
        return false;
    }
}
