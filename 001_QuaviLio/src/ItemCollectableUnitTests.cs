/*
 * Tests an ItemCollectable that is built once for the test class from three identifier fields. The
 * tests check its properties, a save, load and delete round trip under a machine name and index,
 * and its deletion event. Both test methods share the one static instance. Each test therefore
 * sets the ID, metrics ID and FTUE index itself before asserting them. Setup clears the delete
 * flag and shutdown removes the listener, so a later test starts without either.
 */
using System.Collections.Generic;
using UnitTest;
using UnityEngine;

public class ItemCollectableUnitTests : TestCase
{
	public ItemCollectableUnitTests() {}
	public override void class_setup()
	{
		Dictionary<string, object> test_data = new Dictionary<string, object>()
		{
			{ "m_system_id", "test_system_id" },
			{ "m_group_id", "test_group_id" },
			{ "m_item_id", "test_item_id" }
		};

		s_item_collectable = UnityUnitTestHelper.create_unit_test_object<ItemCollectable>(null, test_data);		
		s_item_collectable.init();
	}

	public override void class_shutdown()
	{
		GameObject.Destroy(s_item_collectable.gameObject);
	}

	public override void setup()
	{
		// The flag is reset before each test so that a true value can only come from the current
		// test's deletion.
		m_on_delete_fired = false;
	}

 	public override void shutdown()
	{
		if (s_item_collectable != null)
		{
			// Unsubscribing after every test keeps the listener added in test_save_load from
			// staying on the shared instance.
			s_item_collectable.on_delete_event -= item_collectable_on_delete_listener;
		}
	}

	[UnitTestMethod]
	public void initialize()
	{
		// Item Collectable ID
		{
			ItemCollectableID item_collectable_id = new ItemCollectableID("test_system_id", "test_group_id", "test_item_id");
			
			s_item_collectable.ItemCollectableID = item_collectable_id;
			Assert.isEqual(item_collectable_id.SystemID, s_item_collectable.SystemId);
			Assert.isEqual(item_collectable_id.GroupID, s_item_collectable.GroupId);
			Assert.isEqual(item_collectable_id.ItemID, s_item_collectable.ItemId);
		}

		// Metrics ID
		{
			s_item_collectable.MetricsId = "MetricsID";
			Assert.isEqual("MetricsID", s_item_collectable.MetricsId);
		}

		// Make sure we could set the rarity
		Assert.isEqual(1, (int)s_item_collectable.Rarity);

		// Check the FTUE Index
		{
			s_item_collectable.FTUEIndex = 10;
			Assert.isEqual(10, s_item_collectable.FTUEIndex);
		}

		// Check that the flags are properly set
		Assert.isTrue(s_item_collectable.IsAffectedByShake);
		Assert.isFalse(s_item_collectable.DisplayNameOverrideOptionsEnabled);
		Assert.isFalse(s_item_collectable.TextureOverrideOptionsEnabled);
	}

	[UnitTestMethod]
	public void test_save_load()
	{
		// Let's set some values
		ItemCollectableID item_collectable_id = new ItemCollectableID("test_system_id", "test_group_id", "test_item_id");
		{
			s_item_collectable.ItemCollectableID = item_collectable_id;

			s_item_collectable.MetricsId = "MetricsID";
			s_item_collectable.FTUEIndex = 10;

			// Saves under machine "test_machine" at index 13; the lookups, load and delete below
			// use the same pair, so all of them must change together.
			s_item_collectable.save_from_index("test_machine", 13, false);
		}

		// Let's make sure the saving from an index worked properly
		// First we load the ID from the index
		{
			// The ID is read back from the save key alone, before the object is touched, showing
			// that the save stored the identifiers themselves.
			ItemCollectableID loaded_id = ItemCollectable.get_item_collectable_id_from_save_key("test_machine", 13);
			Assert.isTrue(loaded_id == item_collectable_id);
		}

		// Now let's reset some stuff
		ItemCollectableID empty_id = new ItemCollectableID(string.Empty, string.Empty, string.Empty);
		// The fields are set to non-matching values here, so the later load must restore the saved
		// values rather than the old ones simply remaining.
		s_item_collectable.ItemCollectableID = empty_id;
		Assert.isTrue(s_item_collectable.ItemCollectableID == empty_id);

		s_item_collectable.MetricsId = null;
		Assert.isEqual(s_item_collectable.MetricsId, null);

		s_item_collectable.FTUEIndex = -1;
		Assert.isEqual(-1, s_item_collectable.FTUEIndex);

		// Let's check that we could load it from the index properly
		{
			// The ID comes from the save key first, then the other fields load from the same
			// machine and index, so the assertions compare against "MetricsID" and 10.
			s_item_collectable.ItemCollectableID = ItemCollectable.get_item_collectable_id_from_save_key("test_machine", 13);
			s_item_collectable.load_from_index("test_machine", 13, false);

			Assert.isTrue(s_item_collectable.ItemCollectableID == item_collectable_id);
			Assert.isEqual("MetricsID", s_item_collectable.MetricsId);
			Assert.isEqual(10, s_item_collectable.FTUEIndex);
		}

		// Check the deletion works
		{
			ItemCollectable.delete_from_index("test_machine", 13);
			
			ItemCollectableID loaded_id = ItemCollectable.get_item_collectable_id_from_save_key("test_machine", 13);
			// After delete_from_index the same key yields null instead of an ID.
			Assert.isTrue(loaded_id == null);
		}

		// Check the prepare to delete stuff now
		Assert.isFalse(m_on_delete_fired);
		s_item_collectable.on_delete_event += item_collectable_on_delete_listener;
		// The flag is checked on the very next line, so the test expects prepare_for_deletion to
		// raise on_delete_event before it returns.
		s_item_collectable.prepare_for_deletion();
		Assert.isTrue(m_on_delete_fired);
	}

	private void item_collectable_on_delete_listener(ItemCollectable item)
	{
		m_on_delete_fired = true;
	}

	private static ItemCollectable s_item_collectable = null;
	private bool m_on_delete_fired = false;
}
