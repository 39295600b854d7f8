/*
 * Keeps a UI button's Animator parameters in step with its Button interactable state and its
 * visibility, all driven by outside calls. Hiding moves the button far along x, and unhiding
 * restores the local position saved in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class Button_State_Machine : MonoBehaviour 
{
	[SerializeField] private Animator animator;
	[SerializeField] private Button button;

	private readonly string C_DISABLED = "Disabled";
	private readonly string C_HIDDEN = "Hidden";
	private readonly string C_TRG_NORMAL = "Normal";
	private readonly string C_TRG_HIGHLIGHTED = "Highlighted";
	private readonly string C_TRG_PRESSED = "Pressed";

	private Vector3 m_home_position;

	private void Awake()
	{
		m_home_position = transform.localPosition;
	}

	public void enable_button()
	{
		set_animator_bool( C_DISABLED, false );
		button.interactable = true;
	}

	public void disable_button()
	{
		set_animator_bool( C_DISABLED, true );
		button.interactable = false;
	}

	public void hide_button()
	{
		set_animator_bool( C_HIDDEN, true );
		transform.localPosition = new Vector3( 99999.0f, 0.0f, 0.0f );
	}

	public void unhide_button()
	{
		set_animator_bool( C_HIDDEN, false );
		transform.localPosition = m_home_position;
	}

	public void TriggerNormal()
	{
		animator.SetTrigger( C_TRG_NORMAL );
		// Clears the other pending triggers so a stale one can't fire after this one.
		animator.ResetTrigger( C_TRG_HIGHLIGHTED );
		animator.ResetTrigger( C_TRG_PRESSED );
	}

	public void TriggerHighlighted()
	{
		animator.SetTrigger( C_TRG_HIGHLIGHTED );
		animator.ResetTrigger( C_TRG_NORMAL );
		animator.ResetTrigger( C_TRG_PRESSED );
	}

	public void TriggerPressed()
	{
		// Unlike the other two, leaves the Normal and Highlighted triggers pending.
		animator.SetTrigger( C_TRG_PRESSED );
	}

	private void set_animator_bool( string parameter_name, bool value )
	{
		// While the Animator is disabled the bool is skipped, so that change is never recorded on
		// it.
		if( animator.enabled )
		{
			animator.SetBool( parameter_name, value );
		}
	}
}
