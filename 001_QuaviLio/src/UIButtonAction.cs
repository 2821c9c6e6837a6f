/*
 * Raises m_button_action on OnClick, but only while this component is enabled.
 */
using UnityEngine;
using System;

public class UIButtonAction : MonoBehaviour
{
	public event Action m_button_action;

	void OnClick()
	{
		if (this.enabled && m_button_action != null)
			m_button_action();
	}
}
