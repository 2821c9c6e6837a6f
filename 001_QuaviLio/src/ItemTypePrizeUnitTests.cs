/*
 * Builds one ItemTypePrize with a sell value of 6, checks that it reports that value and has
 * AdjustDrag enabled, and destroys it at class shutdown.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemTypePrizeUnitTests : UnitTest.TestCase
{
	private static ItemTypePrize s_item_type_prize = null;

	public ItemTypePrizeUnitTests() : base()
	{

	}

	public override void class_setup()
	{
		Dictionary<string, object> json_params = new Dictionary<string, object>();
		json_params.Add("m_sell_value", 6);
		s_item_type_prize = UnityUnitTestHelper.create_unit_test_object<ItemTypePrize>(null, json_params);
	}

	public override void class_shutdown()
	{
		GameObject.Destroy(s_item_type_prize.gameObject);
	}

	public override void setup()
	{

	}

	public override void shutdown()
	{

	}

	[UnitTest.UnitTestMethod]
	public void initialize()
	{
		UnitTest.Assert.isTrue(s_item_type_prize.AdjustDrag);
		// 6 comes from the m_sell_value entry given at creation in class_setup.
		UnitTest.Assert.isEqual(6, s_item_type_prize.SellValue);
	}
}
