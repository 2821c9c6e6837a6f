/*
 * Shows a debug page that changes the SegmentChurned user attribute in steps of 1.0 or 0.1, always
 * clamped to the range 0 to 1. Each step button passes the clamped value to
 * update_leanplum_attribute, which stores it and sends it to Leanplum rounded to one decimal. The
 * label shows the stored value to three decimals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LeanplumSDK;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsLPAttributes {
	/// <summary>
	/// Starts at 0 and is changed only through this page; every step is computed from this stored
	/// value.
	/// </summary>
	static float m_segment_churned=0;

	[DebugMenuMainFunction("[LP Attributes]", DebugSortOrder.LP_Attributes, new string[]{})]
	private static void debug_menu_items()
	{
		DebugMenuFunction my_menu = new DebugMenuFunction(debug_menu_items,1.0f);

		my_menu.insert("SegmentChurned: " + m_segment_churned.ToString("0.000"));

		my_menu.insert("+ 1.0",()=>{
				update_leanplum_attribute("SegmentChurned",Mathf.Clamp(m_segment_churned+1.0f,0,1));
			});
		my_menu.insert("- 1.0",()=>{
				update_leanplum_attribute("SegmentChurned",Mathf.Clamp(m_segment_churned-1.0f,0,1));
			});
		my_menu.insert("+ 0.1",()=>{
				update_leanplum_attribute("SegmentChurned",Mathf.Clamp(m_segment_churned+0.1f,0,1));
			});
		my_menu.insert("- 0.1",()=>{
				update_leanplum_attribute("SegmentChurned",Mathf.Clamp(m_segment_churned-0.1f,0,1));
			});
		
		DebugMenuDisplay.Instance.open_sub_menu(my_menu);
	}

	static private void update_leanplum_attribute(string which_attribute,float what_value)
	{
		// Only the SegmentChurned name is handled; any other name is ignored.
		if("SegmentChurned" == which_attribute)
		{
			m_segment_churned=what_value;
			// Rounding to one decimal removes float drift from repeated 0.1 steps before the value
			// is sent, while the stored value keeps its full precision.
			Leanplum.SetUserAttributes(new Dictionary<string, object>() { { which_attribute, (float)Math.Round(m_segment_churned, 1)} });
		}
	}
}
