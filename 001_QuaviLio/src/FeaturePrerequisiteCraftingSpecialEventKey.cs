/*
 * Met only while the crafting event manager reports an active phase.
 */
using UnityEngine;


public class FeaturePrerequisiteCraftingSpecialEventKey : FeaturePrerequisite
{
	//----------------------------Public Interface----------------------------
	public override bool IsMet
	{
		get { return CraftingEventManager.Instance.IsPhaseActive; }
	}
}
