/*
 * One tutorial page: string ids for title and text, a sprite and an audio clip.
 */
using UnityEngine;

[System.Serializable]
public class Tutorial_Slide
{
    public string title_id;
    public string string_id;
    public Sprite sprite;
    public AudioClip audio_clip;
}
