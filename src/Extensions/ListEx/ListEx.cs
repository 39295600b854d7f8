using System.Collections.Generic;

namespace N_extensions {
	public static class ListEx{

		/// <summary> Adds each item of other that the list does not hold yet. </summary>
		public static void MergeWithoutDuplicates<T>(this List<T> list, IEnumerable<T> other){
			foreach(T item in other){
				if(list.Contains(item) == false){
					list.Add(item);
				}
			}
		}

		public static void Swap<T>(this List<T> list, int index_a, int index_b){
			T temp = list[index_a];
			list[index_a] = list[index_b];
			list[index_b] = temp;
		}

		/// <summary> Removes the last occurrence of item, if any. </summary>
		public static bool RemoveLast<T>(this List<T> list, T item){
			int index = list.LastIndexOf(item);
			if(index == -1){
				return false;
			}
			list.RemoveAt(index);
			return true;
		}
	}
}
