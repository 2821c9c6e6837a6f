/*
 * Holds one A/B-configured jackpot threshold and an active flag exposed as a named value; init
 * must run before IsActive is read or set.
 */
using UnityEngine;
using System;

[Serializable]
public class JackpotSlotWinUX
{
	[SerializeField] private string m_leanplum_id;
	[SerializeField] private string m_is_active_named_value;

	private int m_item_threshold;
	private NamedValueBool m_is_active;

	public JackpotSlotWinUX() { }

	public int ItemThreshold
	{
		get { return m_item_threshold; }
	}

	public bool IsActive
	{
		get { return m_is_active.get_value(); }
		set { m_is_active.set_value(value); }
	}

	public void init()
	{
		// Both keys come from serialized fields.
		m_item_threshold = ABVariables.get_int( m_leanplum_id );
		m_is_active = NamedValueRegistry.Root.set_bool( m_is_active_named_value, false );
	}
}
