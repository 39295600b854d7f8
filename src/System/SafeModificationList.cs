using System.Collections.Generic;
using UnityEngine;

public class SafeModificationList<T> {

	private List<T> m_elements;
	private bool m_is_inside_iteration_loop;
	private int m_iteration_index;
	
	public SafeModificationList() {
		m_elements = new List<T>();
	}
	public void iteration_start() {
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
			if (index != -1 && index <= idx) {
				--m_iteration_index;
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
