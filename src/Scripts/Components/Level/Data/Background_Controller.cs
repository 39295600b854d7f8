using UnityEngine;

namespace N_combat_path
{
	/// <summary> Marks the root of a background prefab (the level's, or one a sequence puts behind the cinematic camera). </summary>
	public class Background_Controller : MonoBehaviour
	{
	}
}
