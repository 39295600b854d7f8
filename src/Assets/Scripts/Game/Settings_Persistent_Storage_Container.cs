/*
 * Captures audio, display and dialogue text-speed settings into a Generic_Data_Store and restores
 * them. store_settings_state reads the current values from Settings, Sound_Manager and
 * UI_Dialogue_Panel into m_data. get_data_to_persist writes six int entries, load_from_data reads
 * them back by position in the same order, and push_data applies the volumes and text speed.
 */
using N_application;
using static N_application.Persistent_Storage;

namespace N_game
{
    public class Settings_Persistent_Storage_Container : Persistent_Storage_Container
    {
        // Private Nodes.
        private struct Settings_Data
        {
            public Settings.E_Resolution resolution;
            public Settings.E_Window_Mode window_mode;
            public float master_volume;
            public float music_volume;
            public float sfx_volume;
            public int text_speed;
        }
    
    
        // Private Data.
        private const string C_RESOLUTION       = "resolution";
        private const string C_WINDOW_MODE      = "window";
        private const string C_MASTER_VOLUME    = "master";
        private const string C_MUSIC_VOLUME     = "music";
        private const string C_SFX_VOLUME       = "sfx";
        private const string C_TEXT_SPEED       = "text";

        private Settings_Data m_data;
        
        // Public Methods:
        
        public override Generic_Data_Store get_data_to_persist()
        {
            //
            // Get the data for what we're supposed to store.
            //

            Generic_Data_Store data = new Generic_Data_Store();
            data.add_entry(C_RESOLUTION,    (int)m_data.resolution);
            data.add_entry(C_WINDOW_MODE,   (int)m_data.window_mode);
            // Volumes are stored as thousandths in ints, and the cast truncates. So 0.75 saves as
            // 750 and loads as 0.75, while 0.3337 saves as 333 and loads as 0.333.
            data.add_entry(C_MASTER_VOLUME, (int)(m_data.master_volume * 1000.0f));
            data.add_entry(C_MUSIC_VOLUME,  (int)(m_data.music_volume  * 1000.0f));
            data.add_entry(C_SFX_VOLUME,    (int)(m_data.sfx_volume    * 1000.0f));
            data.add_entry(C_TEXT_SPEED,    (int)m_data.text_speed);
            
            return data;
        }
        
        
        /// <summary>
        /// Returns false and keeps the old m_data when the store is uninitialized. Otherwise it
        /// reads the six ints in write order, converting the enums by cast and the volumes by
        /// dividing by 1000.
        /// </summary>
        public override bool load_from_data(Generic_Data_Store data)
        {
            if (!data.is_initialized())
            {
                return false;
            }
            
            Generic_Data_Store.Iterator data_iterator = data.get_iterator();
            m_data = new Settings_Data();
            
            m_data.resolution    = (Settings.E_Resolution) data_iterator.get_next_value_int();
            m_data.window_mode   = (Settings.E_Window_Mode) data_iterator.get_next_value_int();
            m_data.master_volume = data_iterator.get_next_value_int() / 1000.0f;
            m_data.music_volume  = data_iterator.get_next_value_int() / 1000.0f;
            m_data.sfx_volume    = data_iterator.get_next_value_int() / 1000.0f;
            m_data.text_speed    = data_iterator.get_next_value_int();
            
            return true;
        }
        
        public void store_settings_state()
        {
            // Starts from a fresh struct so that every field is replaced by the live value.
            m_data = new Settings_Data();
            m_data.resolution = Settings.GS().get_current_resolution();
            m_data.window_mode = Settings.GS().get_current_window_mode();
            m_data.master_volume = Sound_Manager.GS().get_volume(E_Volume_Type.EVT_Master);
            m_data.music_volume = Sound_Manager.GS().get_volume(E_Volume_Type.EVT_Music);
            m_data.sfx_volume = Sound_Manager.GS().get_volume(E_Volume_Type.EVT_SFX);
            m_data.text_speed = UI_Dialogue_Panel.get_text_speed();
        }
        
        /// <summary>
        /// Pushes only the three volumes and the text speed; resolution and window mode stay in
        /// m_data.
        /// </summary>
        public void push_data()
        {
            Sound_Manager.GS().set_volume(E_Volume_Type.EVT_Master, m_data.master_volume);
            Sound_Manager.GS().set_volume(E_Volume_Type.EVT_Music,  m_data.music_volume);
            Sound_Manager.GS().set_volume(E_Volume_Type.EVT_SFX,    m_data.sfx_volume);
            UI_Dialogue_Panel.set_text_speed(m_data.text_speed);
        }
    }
}
