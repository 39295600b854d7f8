/*
 * Settings screen for resolution, window mode, three volume channels and dialogue text speed.
 * Opening it with toggle_visible() hooks listeners and loads current values from Settings,
 * Sound_Manager and UI_Dialogue_Panel; closing it unhooks listeners and saves settings. Volume and
 * speed take effect as soon as a slider changes. Resolution and window mode are only held as
 * desired values until on_apply() passes them to Settings. The clickable bars turn a click's
 * horizontal position into a 0-1 value and write it into the matching slider, which then runs its
 * own change handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using N_application;

namespace N_game
{
	public class UI_Settings_Menu : MonoBehaviour
	{
		//--------------------------------------------------------------
		private const string C_FULLSCREEN_ID = "fullscreen";
		private const string C_WINDOWED_ID = "windowed";
		
		//--------------------------------------------------------------
		[SerializeField] private Dropdown m_resolutions_dropdown;
		[SerializeField] private Dropdown m_window_mode_dropdown;
		
		[SerializeField] private Slider	m_master_volume_slider;
		[SerializeField] private Image	m_master_volume_bar;
		[SerializeField] private Text	m_master_volume_label;
		
		[SerializeField] private Slider	m_music_volume_slider;
		[SerializeField] private Image	m_music_volume_bar;
		[SerializeField] private Text	m_music_volume_label;
		
		[SerializeField] private Slider	m_sfx_volume_slider;
		[SerializeField] private Image	m_sfx_volume_bar;
		[SerializeField] private Text	m_sfx_volume_label;
		
		[SerializeField] private Slider	m_text_speed_slider;
		[SerializeField] private Image	m_text_speed_bar;
		[SerializeField] private Text	m_text_speed_label;
		
		//--------------------------------------------------------------
		private List<Settings.E_Resolution> m_supported_resolutions;
		/// <summary>
		/// Pending choices from the dropdowns, applied only by on_apply().
		/// </summary>
		private Settings.E_Resolution m_desired_resolution;
		private Settings.E_Window_Mode m_desired_window_mode;
		
		//--------------------------------------------------------------
		public bool is_visible()
		{
			return gameObject.activeSelf;
		}
		
		public void toggle_visible()
		{
			// The active state flips first, so the check below sees the new state: becoming
			// visible runs setup and becoming hidden runs cleanup.
			gameObject.SetActive(!gameObject.activeSelf);
			
			if (is_visible())
			{
				string table = String_Table_Constants.get_table_id(E_String_Table.EST_UI);
			
				// Initialization
				m_resolutions_dropdown.onValueChanged.AddListener(on_resolution_changed);
				m_window_mode_dropdown.onValueChanged.AddListener(on_window_mode_changed);
				
				m_master_volume_slider.onValueChanged.AddListener(on_master_volume_changed);
				m_music_volume_slider.onValueChanged.AddListener(on_music_volume_changed);
				m_sfx_volume_slider.onValueChanged.AddListener(on_sfx_volume_changed);
				
				m_text_speed_slider.onValueChanged.AddListener(on_text_speed_changed);
				
				
				// Gather resolutions
				m_resolutions_dropdown.ClearOptions();
				
				Settings.E_Resolution current_resolution = Settings.GS().get_current_resolution();
				m_supported_resolutions = Settings.GS().get_supported_resolutions();
				
				List<string> resolution_options = new List<string>(m_supported_resolutions.Count);
				int selection = -1;
				for (int i = 0; i < m_supported_resolutions.Count; i++)
				{
					// The resolution enum's value indexes Settings.C_RESOLUTION_NAMES for each
					// row's text, and selection records the row of the current resolution.
					resolution_options.Add(Settings.C_RESOLUTION_NAMES[(int)m_supported_resolutions[i]]);
					if (m_supported_resolutions[i] == current_resolution)
					{
						selection = i;
					}
				}
				
				m_resolutions_dropdown.AddOptions(resolution_options);
				// Falls back to the first row when the current resolution is not among the
				// supported ones. The handler is then called directly because the dropdown raises
				// onValueChanged only when its value actually changes, and m_desired_resolution
				// must be set either way.
				m_resolutions_dropdown.value = (selection != -1) ? selection : 0;
				on_resolution_changed(m_resolutions_dropdown.value);
				m_resolutions_dropdown.RefreshShownValue();
				
				
				// Gather window modes
				m_window_mode_dropdown.ClearOptions();
				
				List<string> window_mode_options = new List<string>();
				window_mode_options.Add(String_Table.look_up(table, C_FULLSCREEN_ID));
				// Rows are added in this order, and the dropdown row is cast directly to and from
				// Settings.E_Window_Mode, so fullscreen and windowed must have the enum values 0
				// and 1.
				window_mode_options.Add(String_Table.look_up(table, C_WINDOWED_ID));
				
				m_window_mode_dropdown.AddOptions(window_mode_options);
				m_window_mode_dropdown.value = (int)Settings.GS().get_current_window_mode();
				
				
				// Volume levels
				float master_volume = Sound_Manager.GS().get_volume(E_Volume_Type.EVT_Master);
				m_master_volume_slider.value = master_volume;
				// Called directly for the same reason as the resolution handler: the label must be
				// filled even when the slider already held this value.
				on_master_volume_changed(master_volume);
				
				float music_volume = Sound_Manager.GS().get_volume(E_Volume_Type.EVT_Music);
				m_music_volume_slider.value = music_volume;
				on_music_volume_changed(music_volume);
				
				float sfx_volume = Sound_Manager.GS().get_volume(E_Volume_Type.EVT_SFX);
				m_sfx_volume_slider.value = sfx_volume;
				on_sfx_volume_changed(sfx_volume);
				
				
				// Dialogue speed
				int speed_index = UI_Dialogue_Panel.get_text_speed();
				m_text_speed_slider.value = speed_index;
				on_text_speed_changed(speed_index);
			}
			else
			{
				// Cleanup
				m_resolutions_dropdown.onValueChanged.RemoveListener(on_resolution_changed);
				m_window_mode_dropdown.onValueChanged.RemoveListener(on_window_mode_changed);
				m_master_volume_slider.onValueChanged.RemoveListener(on_master_volume_changed);
				m_music_volume_slider.onValueChanged.RemoveListener(on_music_volume_changed);
				m_sfx_volume_slider.onValueChanged.RemoveListener(on_sfx_volume_changed);
				
				Game_Storage.save_settings();
			}
		}
		
		private void on_resolution_changed(int selection)
		{
			m_desired_resolution = m_supported_resolutions[selection];
		}
		
		private void on_window_mode_changed(int selection)
		{
			m_desired_window_mode = (Settings.E_Window_Mode)selection;
		}
		
		public void on_click_master_volume_bar(BaseEventData event_data)
		{
			float value = get_normalized_bar_position_for_click(m_master_volume_bar, event_data);
			
			// For UX, round to 0 when within some small threshold of 0.
			if (value < 0.01f)
			{
				value = 0.0f;
			}
			
			// Setting the slider fires its listener, which updates the label and the sound volume.
			m_master_volume_slider.value = value;
		}
		
		public void on_click_music_volume_bar(BaseEventData event_data)
		{
			float value = get_normalized_bar_position_for_click(m_music_volume_bar, event_data);
			
			// For UX, round to 0 when within some small threshold of 0.
			if (value < 0.01f)
			{
				value = 0.0f;
			}
			
			m_music_volume_slider.value = value;
		}
		
		public void on_click_sfx_volume_bar(BaseEventData event_data)
		{
			float value = get_normalized_bar_position_for_click(m_sfx_volume_bar, event_data);
			
			// For UX, round to 0 when within some small threshold of 0.
			if (value < 0.01f)
			{
				value = 0.0f;
			}
			
			m_sfx_volume_slider.value = value;
		}
		
		public void on_click_text_speed_bar(BaseEventData event_data)
		{
			// Scales the 0-1 click position to a whole step by truncation. 0.75 gives 3, 0.99
			// gives 4, and only the far right edge gives 5.
			m_text_speed_slider.value = (int)(5.0f * get_normalized_bar_position_for_click(m_text_speed_bar, event_data));
		}
		
		private void on_master_volume_changed(float value)
		{
			// The label shows the truncated percentage, so 0.567 becomes "56". It is written
			// before the near-zero clamp below, which only changes the volume passed on.
			m_master_volume_label.text = "" + (int)(100.0f * value);
			
			// For UX, round to 0 when within some small threshold of 0.
			if (value < 0.01f)
			{
				value = 0.0f;
			}
			
			Sound_Manager.GS().set_volume(E_Volume_Type.EVT_Master, value);
		}
		
		private void on_music_volume_changed(float value)
		{
			m_music_volume_label.text = "" + (int)(100.0f * value);
			
			// For UX, round to 0 when within some small threshold of 0.
			if (value < 0.01f)
			{
				value = 0.0f;
			}
			
			Sound_Manager.GS().set_volume(E_Volume_Type.EVT_Music, value);
		}
		
		private void on_sfx_volume_changed(float value)
		{
			m_sfx_volume_label.text = "" + (int)(100.0f * value);
			
			// For UX, round to 0 when within some small threshold of 0.
			if (value < 0.01f)
			{
				value = 0.0f;
			}
			
			Sound_Manager.GS().set_volume(E_Volume_Type.EVT_SFX, value);
		}
		
		private void on_text_speed_changed(float value)
		{
			int index = (int)value;
			// Speed is stored as a zero-based index but shown one-based, so index 0 displays "1"
			// and index 5 displays "6".
			m_text_speed_label.text = "" + (index + 1);
			UI_Dialogue_Panel.set_text_speed(index);
		}
		
		//--------------------------------------------------------------
		public void on_apply()
		{
			// Commits both pending values in one call; dropdown changes do not affect the screen
			// until this runs.
			Settings.GS().set_screen_settings(m_desired_resolution, m_desired_window_mode);
		}
		
		public void on_quit()
		{
			Game_State_Machine.GS().quit_to_main_menu();
		}
		
		//--------------------------------------------------------------
		private float get_normalized_bar_position_for_click(Image bar, BaseEventData event_data)
		{
			// The cast assumes the event came from a pointer, as the bar click handlers receive.
			PointerEventData data = (PointerEventData)event_data;
			
			// First, compute the world position relative to the rect transform's pivot point.
			Vector2 world_position = data.position;
			Vector2 rect_transform_position = Vector2.zero;
			// Converts the screen position into the bar's local space, using the camera that
			// pressed the pointer.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(bar.rectTransform, world_position, data.pressEventCamera, out rect_transform_position);
			
			// Convert that relative position to a value from 0.0f to 1.0f.
			Vector3[] corners = new Vector3[4];
			bar.rectTransform.GetLocalCorners(corners);
			// Local corners run bottom-left, top-left, top-right, bottom-right, so corners[0].x is
			// the left edge and corners[2].x the right edge. For a bar spanning x -100 to 100, a
			// click at local x 50 gives (50 + 100) / 200 = 0.75. The result is not clamped.
			Vector2 normalized_position = new Vector2((rect_transform_position.x - corners[0].x) / (corners[2].x - corners[0].x),
													  (rect_transform_position.y - corners[1].y) / (corners[0].y - corners[1].y));
			
			return normalized_position.x;
		}
	}//End of class UI_Settings_Menu
}//End of namespace N_game
