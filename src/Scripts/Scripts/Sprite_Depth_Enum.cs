/*
 * Named depth levels for sprites, numbered from 0 upward.
 */
using UnityEngine;

public class Sprite_Depth_Enum
{
	public enum SPRITE_DEPTH
	{
		DEFAULT             = 0,
		UI_BACKGROUND_COLLISION = 1,
		UI_BUTTONS              = 2,
	}
}
