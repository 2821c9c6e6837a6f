/*
 * Deactivates every object in m_forced_dynamic_font_generators through a callback passed to
 * GameHelper.wait_to_call at Start.
 */
using UnityEngine;
using System;

public class DynamicFontHelper : MonoBehaviour
{
	[SerializeField] private GameObject[] m_forced_dynamic_font_generators;

	private void Start()
	{
		GameHelper.wait_to_call(this, () => Array.ForEach(m_forced_dynamic_font_generators, x => x.SetActive(false)));
	}
}
