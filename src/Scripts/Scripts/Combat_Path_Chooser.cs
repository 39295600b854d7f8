/*
 * Immediate-mode GUI that lists every combat path id from the game map as a button that loads that
 * level, plus a button that sends the wipe command to the console.
 */
using UnityEngine;
using System.Collections.Generic;
using N_game;

public class Combat_Path_Chooser : MonoBehaviour
{
	List<string> m_combat_path_ids;

	[SerializeField] private E_Load_Type _load_type = E_Load_Type.ELT_NORMAL_PROGRESS_LOAD;

	private void Start( )
	{
		m_combat_path_ids = Game_Map.GS( ).get_combat_path_ids( );
	}
	
	private void OnGUI( )
	{
		if( GUI.Button( new Rect( 260, 0, 100, 20 ), "clear save" ) )
		{
			N_application.Console.get_command_processor( ).process_command( "wipe_combat_state" );
		}

		Rect button_rect = new Rect( 10, 20, 245.0f, 20.0f );
		
		foreach( string id in m_combat_path_ids )
		{
			if( GUI.Button( button_rect, id ) )
			{
				Game_State_Machine.GS( ).load_level( id, _load_type );
			}
			
			// Buttons stack 20 pixels apart; once y passes 580, the next column starts 250 pixels
			// to the right, back at y 20.
			button_rect.y += 20;
			if( button_rect.y > 580 )
			{
				button_rect.y = 20;
				button_rect.x += 250;
			}
		}
	}
}
