/*
 * A singleton tracks the screen resolution and window mode, restricted to a fixed set of
 * resolutions. The enum, C_RESOLUTION_NAMES and m_resolution_dimensions share one order. Enum
 * value n selects name n and the width/height pair at 2n and 2n+1. The constructor reads the
 * screen state once. set_screen_settings applies a choice through Screen.SetResolution and records
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace N_application {

	public class Settings{

		public enum E_Resolution{
			ER_INVALID = -1, // Not supported

			ER_640x480,
			ER_800x600,
			ER_1024x768,
			ER_1280x720,
			ER_1280x768,
			ER_1280x800,
			ER_1280x960,
			ER_1280x1024,
			ER_1360x768,
			ER_1366x768,
			ER_1440x900,
			ER_1536x864,
			ER_1600x900,
			ER_1600x1200,
			ER_1680x1050,
			ER_1920x1080,
			ER_1920x1200,
			ER_2560x1440,


			ER_COUNT
		}

		public enum E_Window_Mode{
			EWM_INVALID = -1,
			EWM_Fullscreen,
			EWM_Windowed,

			EWM_COUNT
		}
		
		/// <summary>
		/// Indexed by (int)E_Resolution, so entries must follow the enum's order.
		/// </summary>
		public static readonly string[] C_RESOLUTION_NAMES = new string[]{"640 x 480", "800 x 600", "1024 x 768", "1280 x 720", "1280 x 768", "1280 x 800",
			"1280 x 960", "1280 x 1024", "1360 x 768", "1366 x 768", "1440 x 900", "1536 x 864", "1600 x 900", "1600 x 1200", "1680 x 1050", 
			"1920 x 1080", "1920 x 1200", "2560 x 1440"};

		/// <summary>
		/// Flat width/height pairs. For example, ER_1280x720 (value 3) reads entries 6 and 7,
		/// giving 1280 and 720.
		/// </summary>
		private int[] m_resolution_dimensions = {640, 480, 800, 600, 1024, 768, 1280, 720, 1280, 768, 1280, 800, 1280, 960,
			1280, 1024, 1360, 768, 1366, 768, 1440, 900, 1536, 864, 1600, 900, 1600, 1200, 1680, 1050, 1920, 1080, 1920, 1200, 2560, 1440};

		private E_Resolution m_current_resolution;
		private E_Window_Mode m_current_window_mode;

		#region SINGLETON
		private static Settings m_self_reference;
		private Settings(){
			// A screen size missing from the table starts out as ER_INVALID.
			m_current_window_mode = Screen.fullScreen ? E_Window_Mode.EWM_Fullscreen : E_Window_Mode.EWM_Windowed;
			m_current_resolution = categorize_resolution(Screen.width, Screen.height);
		}

		public static Settings GS(){
			if(m_self_reference == null){
				m_self_reference = new Settings();
			}
			return m_self_reference;
		}
		#endregion

		public List<E_Resolution> get_supported_resolutions(){
			List<E_Resolution> result = new List<E_Resolution>();

			// Every matching entry is added with no de-duplication. Sizes missing from the table
			// are dropped.
			Resolution[] resolutions = Screen.resolutions;
			foreach(Resolution r in resolutions){
				E_Resolution category = categorize_resolution(r.width, r.height);
				if(category != E_Resolution.ER_INVALID){
					result.Add(category);
				}
			}

			return result;
		}

		public E_Resolution get_current_resolution(){
			return m_current_resolution;
		}
		public E_Window_Mode get_current_window_mode(){
			return m_current_window_mode;
		}

		public void set_screen_settings(E_Resolution desired_resolution, E_Window_Mode desired_window_mode){
			// desired_resolution must be a real table entry, since ER_INVALID or ER_COUNT would
			// index outside the pairs.
			Screen.SetResolution(m_resolution_dimensions[2 * (int)desired_resolution], m_resolution_dimensions[2 * (int)desired_resolution + 1], 
			                     desired_window_mode == E_Window_Mode.EWM_Fullscreen);

			m_current_resolution = desired_resolution;
			m_current_window_mode = desired_window_mode;
		}

		/// <summary>
		/// Linear scan over the pairs. Index i/2 maps back to the enum: 1920x1080 matches at i=30,
		/// giving 15, ER_1920x1080.
		/// </summary>
		private E_Resolution categorize_resolution(int width, int height){
			for(int i = 0; i < m_resolution_dimensions.Length; i += 2){
				if(m_resolution_dimensions[i] == width && m_resolution_dimensions[i + 1] == height){
					return (E_Resolution)(i / 2);
				}
			}
			return E_Resolution.ER_INVALID;
		}
	}
}
