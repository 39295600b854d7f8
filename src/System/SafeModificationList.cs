/*
 * A list that can change while being walked with iteration_start, iteration_has_next,
 * iteration_next and iteration_end, including nested walks. Each walk keeps a cursor index. Remove
 * moves the current cursor and every saved outer cursor back by one when the removed element sits
 * at or before it, so no element is skipped. Add appends, so active walks also reach new items.
 */
using System.Collections.Generic;
using UnityEngine;

public class SafeModificationList<T> {

	private List<T> m_elements;
	private bool m_is_inside_iteration_loop;
	private int m_iteration_index;
	/// <summary>
	/// Cursors of enclosing walks, restored last-in-first-out by iteration_end.
	/// </summary>
	private List<int> m_outer_iteration_indices = new List<int>();
	
	public SafeModificationList() {
		m_elements = new List<T>();
	}
	public void iteration_start() {
		if (m_is_inside_iteration_loop == true) {
			m_outer_iteration_indices.Add(m_iteration_index);
		}
		m_is_inside_iteration_loop = true;
		m_iteration_index = -1;
	}
	public bool iteration_has_next() {
		return m_iteration_index + 1 < m_elements.Count;
	}
	public T iteration_next() {
		++m_iteration_index;
		return m_elements[m_iteration_index];
	}
	public void iteration_end() {
		if (m_outer_iteration_indices.Count > 0) {
			m_iteration_index = m_outer_iteration_indices[m_outer_iteration_indices.Count - 1];
			m_outer_iteration_indices.RemoveAt(m_outer_iteration_indices.Count - 1);
			return;
		}
		m_is_inside_iteration_loop = false;
	}

	public void Add(T element) {
		m_elements.Add (element);
		return;
	}

	public void Remove(T element) {
		if (m_is_inside_iteration_loop == true) {
			int index = m_elements.IndexOf (element);
			int idx = m_iteration_index;
			// Example: cursor at 2 and element 1 removed, the cursor drops to 1, so the next call
			// reads new index 2, the element that came after the old cursor.
			if (index != -1 && index <= idx) {
				--m_iteration_index;
			}
			for (int i = 0; i < m_outer_iteration_indices.Count; ++i) {
				if (index != -1 && index <= m_outer_iteration_indices[i]) {
					--m_outer_iteration_indices[i];
				}
			}
		}
		
		m_elements.Remove (element);
		return;
	}

	public void Clear() {
		m_elements.Clear();
		return;
	}
}
