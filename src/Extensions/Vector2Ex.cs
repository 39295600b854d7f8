/*
 * Manhattan distance between two points, plus an "(x, y)" text form.
 */
using UnityEngine;

namespace N_extensions {
	public static class Vector2Ex{

		public static float RectilinearDistance(Vector2 a, Vector2 b){
			return Mathf.Abs (a.x - b.x) + Mathf.Abs (a.y - b.y);
		}

		public static string verbose(this Vector2 v){
			return string.Concat(new object[] { "(", v.x, ", ", v.y, ")" });
		}
	}
}
