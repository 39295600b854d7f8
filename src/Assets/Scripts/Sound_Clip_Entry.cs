/*
 * Serializable pair of a sound name and its audio clip.
 */
using UnityEngine;

namespace N_game
{
	[System.Serializable]
	public class Sound_Clip_Entry
	{
		public E_Hellenica_Sounds name;
		public AudioClip clip;
	}
}
