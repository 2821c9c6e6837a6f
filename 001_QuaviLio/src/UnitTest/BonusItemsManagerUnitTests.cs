using UnityEngine;

namespace UnitTest
{
	/// <summary>
	/// In-game tests of the BonusItemsManager. It holds no tests of its own; other test classes use its static
	/// builder to have the manager in place.
	/// </summary>
	public class BonusItemsManagerUnitTests : TestCase
	{
		/// <summary>
		/// Builds the BonusItemsManager singleton with no bonus items under it, then activates and initialises
		/// it, so get_item finds nothing. Its callers build it before the IncentiveManager, which items would read
		/// when they initialise. A new manager is made on every call; the caller destroys its game object.
		/// </summary>
		public static void generate_test_object_for_unit_tests()
		{
			BonusItemsManager bonus_items_manager = MonoBehaviourSingleton<BonusItemsManager>.create_unit_test_instance(null, null);
			bonus_items_manager.gameObject.SetActive(true);
			bonus_items_manager.init();
		}
	}
}
