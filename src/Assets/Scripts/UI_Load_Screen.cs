/*
 * Drives a full-screen image used as a loading overlay, reached through the static GS accessor.
 * Loading calls set it to opaque or transparent black by load type, and fade_out_and_run animates
 * its alpha along a curve, then invokes a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using UnityEngine.SceneManagement;

public class UI_Load_Screen : MonoBehaviour
{
	//--------------------------------------------------------------
	public enum E_Load_Type
	{
		ELT_INVALID = -1,
		
		ELT_Intro,
		ELT_Social_Hub,
		ELT_Combat_Path,
		
		ELT_COUNT
	};
	public delegate void after_fade_action();
	
	//--------------------------------------------------------------
	[SerializeField] private Image m_image;
	[SerializeField] private AnimationCurve m_fade_out_curve;
	
	//--------------------------------------------------------------
	private static UI_Load_Screen m_self_reference;
	
	//--------------------------------------------------------------
	public static UI_Load_Screen GS() { return m_self_reference; }
	
	//--------------------------------------------------------------
	void Awake()
	{
		// Singleton check
		if (m_self_reference == null)
		{
			// The first instance to wake is kept; later ones leave the reference unchanged.
			m_self_reference = this;
		}
	}
	
	//--------------------------------------------------------------
	public void on_start_loading(E_Load_Type type)
	{
		// Every type except intro starts fully opaque black.
		if (type != E_Load_Type.ELT_Intro)
		{
			Color c = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			m_image.color = c;
		}
		else if (type == E_Load_Type.ELT_Intro)
		{
			m_image.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		}
	}
	
	//--------------------------------------------------------------
	public void on_game_is_ready(E_Load_Type type)
	{
		if (type == E_Load_Type.ELT_Social_Hub)
		{
			Color c = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			m_image.color = c;
		}
	}
	
	//--------------------------------------------------------------
	public void fade_out_and_run(int duration_ms, after_fade_action action)
	{
		StartCoroutine(fade_out_coroutine(duration_ms, action));
	}
	
	private IEnumerator fade_out_coroutine(int duration_ms, after_fade_action action)
	{
		float t = 0.0f;
		
		// The image catches pointer input during the fade, blocking clicks beneath it.
		m_image.raycastTarget = true;
		
		// t counts milliseconds; at 60 fps a 500 ms fade advances about 16.7 per frame, taking
		// roughly 30 frames.
		while (t <= duration_ms)
		{
			Color c = m_image.color;
			c.a = m_fade_out_curve.Evaluate(t / (1.0f * duration_ms));
			m_image.color = c;
			t += 1000.0f * Time.deltaTime;
			
			yield return null;
		}
		
		m_image.raycastTarget = false;
		
		action();
	}
	
	
}//End of class UI_Load_Screen
