/*
 * Switches the mouse cursor between the special texture and the system default, with the hotspot
 * at the top-left corner.
 */
using UnityEngine;

public class Cursor_Controller : MonoBehaviour 
{
    public Texture2D special_cursor;

    public void make_cursor_special () 
    {
        Cursor.SetCursor(special_cursor, Vector2.zero, CursorMode.Auto);
	}

    public void make_cursor_default()
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
}
