/*
 * A lazily created single instance holds the active profile name, which reads "UNINITIALIZED"
 * until set_active_profile_name is called.
 */
using N_application;

public class Profile {

	private static Profile m_self_reference;
	
	private string m_name;

	private Profile(){
		m_name = "UNINITIALIZED";
	}

	public static Profile GS (){
		if(m_self_reference == null){
			m_self_reference = new Profile();
		}
		return m_self_reference;
	}

	public void set_active_profile_name(string profile_name){
		m_name = profile_name;
	}

	public string get_active_profile_name(){
		return m_name;
	}
}
