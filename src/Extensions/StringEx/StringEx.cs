/*
 * String helpers that trim and lower-case text, split a file extension at the last period, and
 * count a character.
 */
using UnityEngine;


namespace N_extensions {
	public static class StringEx{

		public static string Normalized(this string s){
			return s.Trim().ToLower();
		}
		
		public static string WithoutExtension(this string s){
			// Only the last period splits, so "a.b.txt" becomes "a.b"; text without a period comes
			// back unchanged.
			int index_of_last_period = s.LastIndexOf('.');
			string return_value = s;
			if (index_of_last_period != -1) {
				return_value = return_value.Substring(0, index_of_last_period);
			}
			return return_value;
		}

		public static string Extension(this string s){
			int index_of_last_period = s.LastIndexOf ('.');
			// The period is kept: "a.b.txt" gives ".txt".
			if (index_of_last_period > -1) {
				return s.Substring (index_of_last_period, s.Length - index_of_last_period);
			}
			return string.Empty;
		}

		public static int Count(this string s, char c){
			int count = 0;
			for(int i = 0; i < s.Length; i++){
				if(s[i] == c){
					count++;
				}
			}
			return count;
		}
	}
}
