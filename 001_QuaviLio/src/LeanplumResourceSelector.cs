/*
 * Picks one ResourceLoader from a serialized list by an index read once from an ABVariables value
 * and then cached. Every live selector registers itself in a static list between Awake and
 * OnDestroy, so the debug helper can find all selectors using a given variable id and switch their
 * index, reloading the resource when one was already loaded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeanplumResourceSelector : MonoBehaviour {
	const int ON_FAIL_INDEX = 0;

	private static List<LeanplumResourceSelector> s_all_selectors = new List<LeanplumResourceSelector>();

	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_set_index_in_scene(string leanplum_id, int index) {
		var selectors = s_all_selectors.Where((x) => x.m_leanplum_index_var_id == leanplum_id);
		foreach (var selector in selectors) {
			if (selector.Loader.CachedResource != null) {
				// Unload runs on the old loader before the index moves, and load then runs on the
				// newly selected one.
				selector.Loader.unload();
				selector.m_index = index;
				selector.Loader.load();
			} else {
				selector.m_index = index;
			}
		}
	}

	[SerializeField] ResourceLoader[] m_resource_loader_list;

	// LEANPLUM: Variable name that when set to an integer will change the resource loader array access index.
	[SerializeField]
	string m_leanplum_index_var_id;

	int? m_index = null;

	public ResourceLoader Loader {
		get {
			if (m_index == null) {
				if (m_resource_loader_list.Length == 0) {
					return null;
				}
				// Resolved lazily on first read; an out-of-range value, e.g. 5 with three loaders,
				// falls back to 0. An empty list returns null and leaves the index unset.
				m_index = ABVariables.get_int(m_leanplum_index_var_id, ON_FAIL_INDEX);
				if (!m_resource_loader_list.is_index_valid(m_index.Value)) {
					m_index = ON_FAIL_INDEX;
				}
			}

			return m_resource_loader_list[m_index.Value];
		}
	}

	public int Index {
		get {
			// Reports the index cached by Loader or set by the debug helper.
			return m_index.Value;
		}
	}

	void OnDestroy( ) {
		s_all_selectors.Remove( this );
	}

	void Awake() {
		s_all_selectors.Add( this );
	}
}
