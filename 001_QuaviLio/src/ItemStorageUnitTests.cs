/*
 * Exercises ItemStorage end to end in one long test, so each assertion depends on every step
 * before it. class_setup builds the singletons the test needs: Progression, a test machine loaded
 * through MachineProxy, an active ItemStorage, and one mock ItemInterface registered with
 * ItemCollector for four system types. class_shutdown destroys these objects. The test adds and
 * removes coins, prizes and puzzle pieces, and listens to ItemStorage's static load and coin-count
 * events and ItemCollector's discard event through handlers that only record what they saw. One
 * json_params dictionary is reused for every collectable, so a key stays set for later objects
 * until it is overwritten or removed.
 */
using UnityEngine;
using System.Collections.Generic;
#pragma warning disable 219, 414

public class ItemStorageUnitTests : UnitTest.TestCase
{
	/// <summary>
	/// Keeps the unit-test ItemStorage so class_shutdown can destroy its GameObject; the test
	/// itself goes through MonoBehaviourSingleton&lt;ItemStorage&gt;.Instance.
	/// </summary>
	private static ItemStorage s_item_storage = null;
	/// <summary>
	/// Set by on_collectables_on_field_loaded_listener and never reset, so it records whether the
	/// load event has fired at any point.
	/// </summary>
	private bool m_collectables_on_field_listener_fired = false;
	/// <summary>
	/// Counts ItemCollector discard events; the handler is attached only around discard_all_items.
	/// </summary>
	private int m_item_discarded_listener_fired_count = 0;
	/// <summary>
	/// Last value passed by the coin-count event. Null means the event has not fired since the last
	/// reset, which lets the test tell "not raised" apart from a count of 0.
	/// </summary>
	private int? m_num_coins_set_listener_arg = null;

	public ItemStorageUnitTests() : base()
	{

	}

	public override void class_setup()
	{
		MonoBehaviourSingleton<Progression>.Instance.init();

		// Loads Puzzles and other machine specific info
		MachineProxyUnitTests.generate_test_object_for_unit_tests();
		MonoBehaviourSingleton<MachineProxy>.Instance.load_machine("Test", "UnitTest");

		// The returned singleton is stored so it can be destroyed at shutdown, and its GameObject
		// is activated right after.
		s_item_storage = MonoBehaviourSingleton<ItemStorage>.create_unit_test_instance();
		MonoBehaviourSingleton<ItemStorage>.Instance.gameObject.SetActive(true);
		// A single mock instance serves all four system types, so items of every type route to the
		// same interface object.
		ItemInterface MockInterface = new ItemInterface();
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.Puzzle, MockInterface);
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.Coin, MockInterface);
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.Prize, MockInterface);
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.MysteryBox, MockInterface);
	}

	public override void class_shutdown()
	{
		// Tears down the singletons set up in class_setup once all tests in this class have run.
		GameObject.Destroy(s_item_storage.gameObject);
		GameObject.Destroy(MonoBehaviourSingleton<Progression>.Instance.gameObject);
		GameObject.Destroy(MonoBehaviourSingleton<MachineProxy>.Instance);
		GameObject.Destroy(MonoBehaviourSingleton<Menus>.Instance);
	}

	[UnitTest.UnitTestMethod]
	public void test_adding_and_removing_items()
	{
		// Both events are static, so the handlers are attached before init and
		// load_collectables_on_field to catch anything those calls raise. They are detached at the
		// end so they do not outlive this test.
		ItemStorage.on_collectables_on_field_loaded_event += new System.Action(on_collectables_on_field_loaded_listener);
		ItemStorage.on_num_coins_set_event += new System.Action<int>(on_num_coins_set_listener);

		MonoBehaviourSingleton<ItemStorage>.Instance.init();
		// init alone is expected to raise neither event.
		UnitTest.Assert.isFalse(m_collectables_on_field_listener_fired);
		UnitTest.Assert.isNull(m_num_coins_set_listener_arg);

		MonoBehaviourSingleton<ItemStorage>.Instance.load_collectables_on_field();
		UnitTest.Assert.isTrue(m_collectables_on_field_listener_fired);

		// Newly created save data so num coins is 0.
		UnitTest.Assert.isEqual(0, m_num_coins_set_listener_arg);

		// Reset value for remainder of unit test.
		m_num_coins_set_listener_arg = null;

		// With nothing added yet, no ride piece and no coins are counted.
		UnitTest.Assert.isFalse(MonoBehaviourSingleton<ItemStorage>.Instance.IsRidePieceOnBoard);
		UnitTest.Assert.isEqual(0, MonoBehaviourSingleton<ItemStorage>.Instance.NumCoinsOnBoard);

		Dictionary<string, object> json_params = new Dictionary<string, object>();
		json_params["m_system_id"] = "test_system_id";
		json_params["m_group_id"] = "test_group_id";
		json_params["m_item_id"] = "test_item_id";
		// A generic collectable whose ids match no special system, used to check plain add and
		// remove bookkeeping.
		ItemCollectable item_collectable = UnityUnitTestHelper.create_unit_test_object<ItemCollectable>(null, json_params);
		item_collectable.init();
		UnitTest.Assert.isEqual(0, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(item_collectable);
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(item_collectable);
		// Adding the same object a second time must leave the count at 1, so duplicates are
		// expected to be ignored.
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count, "ItemStorage allowed adding the same item multiple times");
		MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable(item_collectable);
		UnitTest.Assert.isEqual(0, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);

		// Test the Coin gets added since the coin tally takes it into account when
		// adding and removing Coins and a special Coin group.
		json_params["m_system_id"] = "Coin";
		json_params["m_group_id"] = "Basic";
		json_params["m_item_id"] = "test_coin_id";
		Coin first_coin = UnityUnitTestHelper.create_unit_test_object<Coin>(null, json_params);
		first_coin.init();
		// Still null after the reset above: adding and removing the generic item did not raise the
		// coin-count event.
		UnitTest.Assert.isNull(m_num_coins_set_listener_arg);
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(first_coin);
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.NumCoinsOnBoard);
		// The coin-count event now reports the new total of 1.
		UnitTest.Assert.isEqual(1, m_num_coins_set_listener_arg);

		// Add a special coin pile
		json_params["m_group_id"] = "TestSpecial";
		json_params["m_item_id"] = "test_special_coin_id";
		Coin second_coin = UnityUnitTestHelper.create_unit_test_object<Coin>(null, json_params);
		second_coin.init();
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(second_coin);
		UnitTest.Assert.isEqual(2, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		UnitTest.Assert.isEqual(2, MonoBehaviourSingleton<ItemStorage>.Instance.NumCoinsOnBoard);
		// Two coins are on the board, but only the "TestSpecial" one counts as special; the
		// "Basic" coin does not.
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.count_special_coins());

		// Test getting a list of items that match a particular filter
		UnitTest.Assert.isEqual(2, MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Coin"));
		// Filters narrow by system, then by group: both coins match "Coin", but only first_coin
		// also matches "Basic".
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Coin", "Basic"));

		// Test finding a particular item
		UnitTest.Assert.isEqual(first_coin, MonoBehaviourSingleton<ItemStorage>.Instance.get_item_by_index(0, "Coin"));
		// Within a filter, indexes follow insertion order: first_coin is 0 and second_coin is 1,
		// and get_next_item from first_coin yields second_coin.
		UnitTest.Assert.isEqual(second_coin, MonoBehaviourSingleton<ItemStorage>.Instance.get_item_by_index(1, "Coin"));
		UnitTest.Assert.isEqual(second_coin, MonoBehaviourSingleton<ItemStorage>.Instance.get_next_item(first_coin, "Coin"));

		// Test removing items
		MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable(first_coin);
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.NumCoinsOnBoard);
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.count_special_coins());
		// After first_coin is removed, the remaining coin moves to index 0 of the "Coin" filter.
		UnitTest.Assert.isEqual(second_coin, MonoBehaviourSingleton<ItemStorage>.Instance.get_item_by_index(0, "Coin"));

		// Test adding prizes
		json_params["m_system_id"] = "Prize";
		json_params["m_group_id"] = "TestPrize";
		json_params["m_item_id"] = "test_prize_common";
		// m_rarity is added to the shared dictionary here and changed for each of the next prizes.
		json_params["m_rarity"] = Rarity.Common;
		ItemTypePrize first_prize = UnityUnitTestHelper.create_unit_test_object<ItemTypePrize>(null, json_params);
		first_prize.init();
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(first_prize);
		UnitTest.Assert.isEqual(2, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);

		json_params["m_item_id"] = "test_prize_uncommon";
		json_params["m_rarity"] = Rarity.Uncommon;
		ItemTypePrize second_prize = UnityUnitTestHelper.create_unit_test_object<ItemTypePrize>(null, json_params);
		second_prize.init();
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(second_prize);
		UnitTest.Assert.isEqual(3, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);

		json_params["m_item_id"] = "test_prize_rare";
		json_params["m_rarity"] = Rarity.Rare;
		ItemTypePrize third_prize = UnityUnitTestHelper.create_unit_test_object<ItemTypePrize>(null, json_params);
		third_prize.init();
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(third_prize);
		UnitTest.Assert.isEqual(4, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);

		// SuperRare prizes are used by the story mode chest system. Test to make sure SuperPrizes are supported.
		json_params["m_item_id"] = "test_prize_super_rare";
		json_params["m_rarity"] = Rarity.SuperRare;
		ItemTypePrize fourth_prize = UnityUnitTestHelper.create_unit_test_object<ItemTypePrize>(null, json_params);

		// Test the IntEnum json param parsing works. Remove the "m_rarity" param
		// before calling init(). The default parsing should handle this correctly.
		json_params.Remove("m_rarity");
		// Rarity is already SuperRare before init, so it was applied at creation; init must keep
		// it even though the key is now gone. Removing the key also keeps m_rarity out of the
		// puzzles built later from this dictionary.
		UnitTest.Assert.isEqual(Rarity.SuperRare, fourth_prize.Rarity);
		fourth_prize.init();
		UnitTest.Assert.isEqual(Rarity.SuperRare, fourth_prize.Rarity);
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(fourth_prize);
		// Five items are on the field: second_coin plus the four prizes. Of the four rarities, the
		// test expects only Rare and SuperRare to count as rare, giving a total of 2.
		UnitTest.Assert.isEqual(5, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);

		// Make sure these are valid
		UnitTest.Assert.isEqual(2, MonoBehaviourSingleton<ItemStorage>.Instance.get_total_rare_prizes_on_field());

		// Test batch operations
		UnitTest.Assert.isEqual(first_prize, MonoBehaviourSingleton<ItemStorage>.Instance.get_item_by_index(0, "Prize", "TestPrize"));
		// Indexes count only items matching both "Prize" and "TestPrize", so second_coin is
		// skipped even though it was added earlier.
		UnitTest.Assert.isEqual(second_prize, MonoBehaviourSingleton<ItemStorage>.Instance.get_item_by_index(1, "Prize", "TestPrize"));
		UnitTest.Assert.isEqual(second_prize, MonoBehaviourSingleton<ItemStorage>.Instance.get_next_item(first_prize, "Prize", "TestPrize"));
		UnitTest.Assert.isEqual(third_prize, MonoBehaviourSingleton<ItemStorage>.Instance.get_item_by_index(2, "Prize", "TestPrize"));
		UnitTest.Assert.isEqual(third_prize, MonoBehaviourSingleton<ItemStorage>.Instance.get_next_item(second_prize, "Prize", "TestPrize"));

		// Test adding special items
		json_params["m_system_id"] = "Puzzle";
		json_params["m_group_id"] = "TestPuzzle";
		json_params["m_item_id"] = "test_puzzle_id";
		ItemTypePuzzle puzzle = UnityUnitTestHelper.create_unit_test_object<ItemTypePuzzle>(null, json_params);
		puzzle.init();

		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(puzzle);
		UnitTest.Assert.isEqual(6, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		// A puzzle without m_is_ride_piece does not set IsRidePieceOnBoard.
		UnitTest.Assert.isFalse(MonoBehaviourSingleton<ItemStorage>.Instance.IsRidePieceOnBoard);

		json_params["m_item_id"] = "test_ride_piece_id";
		// This key stays in the dictionary, but no further objects are created from it.
		json_params["m_is_ride_piece"] = true;
		ItemTypePuzzle puzzle_ridepiece = UnityUnitTestHelper.create_unit_test_object<ItemTypePuzzle>(null, json_params);
		puzzle_ridepiece.init();

		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(puzzle_ridepiece);
		UnitTest.Assert.isEqual(7, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		UnitTest.Assert.isTrue(MonoBehaviourSingleton<ItemStorage>.Instance.IsRidePieceOnBoard);

		// Check that the number of puzzle items is the same as all Puzzle system items
		UnitTest.Assert.isEqual(2, MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Puzzle"));
		// A third argument filters by item id, so only the ride piece matches.
		UnitTest.Assert.isEqual(1, MonoBehaviourSingleton<ItemStorage>.Instance.count_items("Puzzle", "TestPuzzle", "test_ride_piece_id"));

		MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable(puzzle_ridepiece);
		UnitTest.Assert.isEqual(6, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		// Removing the only ride piece clears IsRidePieceOnBoard again.
		UnitTest.Assert.isFalse(MonoBehaviourSingleton<ItemStorage>.Instance.IsRidePieceOnBoard);

		// destroy_item takes the GameObject rather than the collectable, and the field count is
		// still expected to drop by one.
		MonoBehaviourSingleton<ItemStorage>.Instance.destroy_item(puzzle.gameObject);
		UnitTest.Assert.isEqual(5, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);

		// Test discarding all items type
		Singleton<ItemCollector>.Instance.on_item_discarded_event += on_iten_discarded_listener;
		// The five remaining items (second_coin and four prizes) should each raise one discard
		// event.
		MonoBehaviourSingleton<ItemStorage>.Instance.discard_all_items();
		Singleton<ItemCollector>.Instance.on_item_discarded_event -= on_iten_discarded_listener;
		UnitTest.Assert.isEqual(5, m_item_discarded_listener_fired_count);

		// Removing with a new delegate works because delegates with the same target and method
		// compare equal.
		ItemStorage.on_collectables_on_field_loaded_event -= new System.Action(on_collectables_on_field_loaded_listener);
		ItemStorage.on_num_coins_set_event -= new System.Action<int>(on_num_coins_set_listener);
	}

	void on_collectables_on_field_loaded_listener()
	{
		m_collectables_on_field_listener_fired = true;
	}

	void on_num_coins_set_listener(int num_coins)
	{
		m_num_coins_set_listener_arg = num_coins;
	}

	void on_iten_discarded_listener(ItemCollectable item)
	{
		// Only counts calls; the discarded item itself is ignored.
		m_item_discarded_listener_fired_count++;
	}
}
