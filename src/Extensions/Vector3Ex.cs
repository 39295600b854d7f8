/*
 * Formats a Vector3 as "(x, y, z)" text.
 */
using UnityEngine;

namespace N_extensions {
	public static class Vector3Ex{

		public static string verbose(this Vector3 v){
			return string.Concat(new object[] { "(", v.x, ", ", v.y, ", ", v.z, ")" });
		}
	}
}
