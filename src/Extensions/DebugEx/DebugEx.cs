/*
 * Logs a failed assertion as an error; calls compile away unless DEBUG is defined.
 */
using UnityEngine;
using System.Diagnostics;

namespace N_extensions{

	public static class DebugEx{

		[Conditional("DEBUG")]
		public static void Assert(bool value, string msg){
			if(!value){
				UnityEngine.Debug.LogError("ASSERT FAILED -- " + msg);
			}
		}
	}
}
