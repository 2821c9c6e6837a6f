using UnityEngine;

/// <summary>
/// A prize line: a set of prizes the player collects. Counts of each prize are saved under the
/// line's identifier. Holding every prize raises the line's bonus level (its payout, read by the
/// bonus systems through on_prize_bonus_level_changed_event) and opens the next tier. Without the
/// prize line refactor a tier allows 3 more of each prize and the line has 3 tiers; with it the
/// tiers follow CollectionsManager.TierRequirementsData. Platinum tiers raise the limit further.
/// </summary>
public class Collection : MonoBehaviour, ISortable
{
	/// <summary>
	/// Prizes of each kind a legacy tier allows.
	/// </summary>
	const int LEGACY_PRIZES_PER_TIER = 3;
	/// <summary>
	/// The last legacy tier (tiers 0, 1 and 2: limits 3, 6 and 9).
	/// </summary>
	const int LEGACY_MAX_TIER = 2;
	/// <summary>
	/// Platinum tiers a legacy line can buy (limit 9 up to 18).
	/// </summary>
	const int LEGACY_MAX_PLATINUM_TIERS = 9;
	/// <summary>
	/// Sort weight of a locked line, so locked lines come last.
	/// </summary>
	const int LOCKED_SORT_WEIGHT = -1000;

	/// <summary>(prize line identifier, bonus level before, bonus level now)</summary>
	public static event System.Action<string, int, int> on_prize_bonus_level_changed_event;
	/// <summary>Sell value of the prize sold; the player resource manager pays it.</summary>
	public static event System.Action<int> on_prize_sold_event;
	/// <summary>A sale of a prize the player does not hold.</summary>
	public static event System.Action on_prize_cannot_sell_event;
	public static event System.Action on_prizeline_offer_changed_event;
	/// <summary>(prize line identifier, current tier) when the next tier can be unlocked.</summary>
	public static event System.Action<string, int> on_tier_upgrade_eligible_event;
	public static event System.Action on_update_tier_event;
	/// <summary>(prize line identifier) when a locked line is unlocked.</summary>
	public static event System.Action<string> on_collection_unlocked;

	public event System.Action on_prize_count_changed_event;
	/// <summary>(new tier limit) after a tier or platinum tier is unlocked.</summary>
	public event System.Action<int> on_tier_limit_unlock_event;

	[SerializeField] string m_machine_name = "Shared";
	[SerializeField] string m_prize_line_identifier;
	[SerializeField] string m_bonus_identifier;
	[SerializeField] PrizeLineType m_prize_line_type = PrizeLineType.Prize;
	[SerializeField] ItemTypePrize[] m_item_prefabs = new ItemTypePrize[0];
	[SerializeField] int m_default_unlock_level;
	[SerializeField] int m_sort_weight;
	[SerializeField] int m_prizeline_spawn_premium_cost;
	[SerializeField] int m_prizeline_spawn_decoy_cost;
	[SerializeField] int m_prizeline_spawn_video_decoy_cost;
	[SerializeField] ItemTypePrize m_featured_new_prize;
	[SerializeField] bool m_featured_new_prize_line_dialog_enabled;

	public string MachineName { get { return m_machine_name; } }
	public string PrizeLineIdentifier { get { return m_prize_line_identifier; } }
	public string BonusIdentifier { get { return m_bonus_identifier; } }
	public PrizeLineType PrizeLineType { get { return m_prize_line_type; } }
	public ItemTypePrize[] ItemPrefabs { get { return m_item_prefabs; } }
	public int UnlockLevel { get { return m_default_unlock_level; } }
	public int PrizelineSpawnPremiumCost { get { return m_prizeline_spawn_premium_cost; } }
	public int PrizelineSpawnDecoyCost { get { return m_prizeline_spawn_decoy_cost; } }
	public int PrizelineSpawnVideoDecoyCost { get { return m_prizeline_spawn_video_decoy_cost; } }
	public ItemTypePrize FeaturedNewPrize { get { return m_featured_new_prize; } }
	/// <summary>
	/// Whether the line is still to be featured by the new prize line dialog: the serialized value
	/// until the dialog (or the debug menu) sets it; then the saved value.
	/// </summary>
	public bool FeaturedNewPrizeLineDialogEnabled
	{
		get { return SaveSystemHelper.load_bool(build_key("FeaturedNewPrizeLineDialogEnabled"), m_featured_new_prize_line_dialog_enabled); }
		set { SaveSystemHelper.save_bool(build_key("FeaturedNewPrizeLineDialogEnabled"), value); }
	}

	public CollectionDisplayInfo CollectionDisplayInfo { get { return GetComponent<CollectionDisplayInfo>(); } }

	public virtual string DisplayName { get { return CollectionDisplayInfo != null ? CollectionDisplayInfo.collection_name : m_prize_line_identifier; } }
	public string PrizeLineName { get { return DisplayName; } }
	public string PrizeLineNameSingular { get { return CollectionDisplayInfo != null ? CollectionDisplayInfo.legacy_prize_name : m_prize_line_identifier; } }
	public virtual string UniqueID { get { return m_prize_line_identifier; } }
	public virtual int SortWeight { get { return IsLocked ? LOCKED_SORT_WEIGHT : m_sort_weight; } }

	static bool RefactorEnabled { get { return CollectionsManager.Instance != null && CollectionsManager.Instance.PrizeLineRefactorEnabled; } }

	static CollectionsManager.TierData[] TierTable
	{
		get
		{
			CollectionsManager manager = CollectionsManager.Instance;
			return (manager == null || manager.TierRequirementsData == null) ? new CollectionsManager.TierData[0] : manager.TierRequirementsData;
		}
	}

	/// <summary>
	/// Without the refactor lines are never locked; with it a line is locked until the player
	/// reaches its unlock level or it is unlocked on purpose.
	/// </summary>
	public bool IsLocked
	{
		get
		{
			if (!RefactorEnabled) { return false; }
			if (SaveSystemHelper.load_bool(build_key("Unlocked"))) { return false; }
			return Progression.Instance == null || Progression.Instance.CurrentLevel < m_default_unlock_level;
		}
	}

	public bool IsAvailable { get { return !IsLocked; } }

	/// <summary>
	/// The offer to buy a spawn of this line's prizes; never active while the line is locked. Saved, so that a used
	/// offer stays used until the next tier upgrade turns it on.
	/// </summary>
	public bool IsPrizeSpawnOfferActive
	{
		get { return !IsLocked && SaveSystemHelper.load_bool(build_key("PrizeSpawnOfferActive"), true); }
		set
		{
			if (SaveSystemHelper.load_bool(build_key("PrizeSpawnOfferActive"), true) == value) { return; }
			SaveSystemHelper.save_bool(build_key("PrizeSpawnOfferActive"), value);
			if (on_prizeline_offer_changed_event != null) { on_prizeline_offer_changed_event(); }
		}
	}

	public bool IsPrizeSpawnVideoOfferAvailable { get { return IsPrizeSpawnOfferActive; } }

	public bool ShowNewBadge
	{
		get { return SaveSystemHelper.load_bool(build_key("ShowNewBadge")); }
		set { SaveSystemHelper.save_bool(build_key("ShowNewBadge"), value); }
	}

	public int Tier { get { return SaveSystemHelper.get_int(build_current_unlocked_tier_save_key(), 0); } }

	/// <summary>
	/// Refactor: saved apart from the tier. Legacy: the tiers past the last legacy tier, as a legacy
	/// line saves its platinum tiers as further tiers.
	/// </summary>
	public int PlatinumTierCount
	{
		get
		{
			if (RefactorEnabled) { return SaveSystemHelper.get_int(build_key("PlatinumTierCount"), 0); }
			return Mathf.Max(0, Tier - LEGACY_MAX_TIER);
		}
	}

	int MaxPlatinumTiers { get { return RefactorEnabled ? TierTable.Length : LEGACY_MAX_PLATINUM_TIERS; } }

	public bool PlatinumTierLimitMaxed { get { return PlatinumTierCount >= MaxPlatinumTiers; } }

	/// <summary>
	/// Legacy: 3 per tier plus one per platinum tier. Refactor: the tier plus the platinum tiers.
	/// </summary>
	public int TierLimit
	{
		get
		{
			if (RefactorEnabled) { return Tier + PlatinumTierCount; }
			return LEGACY_PRIZES_PER_TIER * (Mathf.Min(Tier, LEGACY_MAX_TIER) + 1) + PlatinumTierCount;
		}
	}

	public int NumCollectedPrizes
	{
		get
		{
			int total = 0;
			for (int i = 0; i < m_item_prefabs.Length; i++) { total += get_prize_count(i); }
			return total;
		}
	}

	/// <summary>
	/// The line's payout level. Legacy: the number of complete sets held, up to the tier limit.
	/// Refactor: the unlocked tier.
	/// </summary>
	int BonusLevel
	{
		get
		{
			if (RefactorEnabled) { return Tier; }
			return Mathf.Min(count_complete_sets(-1), TierLimit);
		}
	}

	public void init()
	{
		for (int i = 0; i < m_item_prefabs.Length; i++)
		{
			if (m_item_prefabs[i] == null) { Debug.LogError(string.Format("Collection({0}): m_item_prefabs[{1}] is null!", m_prize_line_identifier, i), this); }
		}
		apply_bonus_level();
	}

	/// <summary>
	/// Sets the level of the bonus this line drives (BonusIdentifier) to the line's bonus level; a
	/// line whose bonus the bonus system does not know drives none.
	/// </summary>
	void apply_bonus_level()
	{
		BonusSystem bonus_system = BonusSystem.Instance;
		if (bonus_system == null || bonus_system.get_bonus(m_bonus_identifier) == null) { return; }
		bonus_system.set_bonus_level(m_bonus_identifier, BonusLevel);
	}

	#region Keys
	string build_key(string postfix)
	{
		return string.Format("Prizeline.{0}.{1}", m_prize_line_identifier, postfix);
	}

	public static string build_prize_count_save_key(string prize_line_identifier, int index)
	{
		return string.Format("Prizeline.{0}.PrizeCount[{1}]", prize_line_identifier, index);
	}

	public string build_current_unlocked_tier_save_key() { return build_key("CurrentUnlockedTier"); }
	public string build_tier_unlock_available_save_key() { return build_key("TierUnlockAvailable"); }
	public string build_highest_tier_ever_completed_save_key() { return build_key("HighestTierEverCompleted"); }
	#endregion

	public int get_prize_count(int index)
	{
		return SaveSystemHelper.get_int(build_prize_count_save_key(m_prize_line_identifier, index), 0);
	}

	public int get_total_prizes_ever_collected(int index)
	{
		return SaveSystemHelper.get_int(build_key(string.Format("TotalCollected[{0}]", index)), 0);
	}

	public int get_highest_tier_ever_completed()
	{
		return SaveSystemHelper.get_int(build_highest_tier_ever_completed_save_key(), 0);
	}

	public GameObject get_prize_display_prefab(int index)
	{
		CollectionDisplayInfo display_info = CollectionDisplayInfo;
		if (display_info == null || display_info.display_prefabs == null) { return null; }
		if (index < 0 || index >= display_info.display_prefabs.Length) { return null; }
		return display_info.display_prefabs[index];
	}

	public bool contains_rarity(Rarity rarity)
	{
		foreach (ItemTypePrize prefab in m_item_prefabs)
		{
			if (prefab != null && (prefab.Rarity & rarity) != 0) { return true; }
		}
		return false;
	}

	public string get_item_id_from_index(int index)
	{
		if (index < 0 || index >= m_item_prefabs.Length) { return null; }
		return m_item_prefabs[index].ItemId;
	}

	/// <summary>-1 when no prize of the line has the item id.</summary>
	public int get_index_from_item_id(string item_id)
	{
		for (int i = 0; i < m_item_prefabs.Length; i++)
		{
			if (m_item_prefabs[i] != null && m_item_prefabs[i].ItemId == item_id) { return i; }
		}
		return -1;
	}

	/// <summary>
	/// The prefab object of the prize with the item id; null when the line has none.
	/// </summary>
	public GameObject get_prefab_by_item_id(string item_id)
	{
		int index = get_index_from_item_id(item_id);
		return index < 0 ? null : m_item_prefabs[index].gameObject;
	}

	/// <summary>
	/// Adds delta (negative to take away) to the count of a prize of the line; counts do not go
	/// below zero. Raises the count, bonus level and tier eligibility events as they change.
	/// </summary>
	public void modify_prize_count(string item_id, int delta)
	{
		int index = get_index_from_item_id(item_id);
		if (index < 0)
		{
			Debug.LogError(string.Format("Collection({0}): no prize with item id {1}", m_prize_line_identifier, item_id), this);
			return;
		}

		int bonus_level_before = BonusLevel;
		bool eligible_before = is_tier_limit_increase_available();

		int count = Mathf.Max(0, get_prize_count(index) + delta);
		SaveSystemHelper.set_int(build_prize_count_save_key(m_prize_line_identifier, index), count);
		if (delta > 0)
		{
			string total_key = build_key(string.Format("TotalCollected[{0}]", index));
			SaveSystemHelper.set_int(total_key, SaveSystemHelper.get_int(total_key, 0) + delta);
		}

		if (on_prize_count_changed_event != null) { on_prize_count_changed_event(); }

		raise_bonus_level_change(bonus_level_before);

		bool eligible_now = is_tier_limit_increase_available();
		SaveSystemHelper.save_bool(build_tier_unlock_available_save_key(), eligible_now);
		if (eligible_now && !eligible_before && on_tier_upgrade_eligible_event != null)
		{
			on_tier_upgrade_eligible_event(m_prize_line_identifier, Tier);
		}
	}

	/// <summary>
	/// True when the held prizes meet the current tier: legacy, every prize at the tier limit below
	/// the last tier; refactor, every prize at the count the tier table asks for its rarity.
	/// </summary>
	public bool is_tier_limit_increase_available()
	{
		if (m_item_prefabs.Length == 0) { return false; }
		int tier = Tier;
		if (RefactorEnabled)
		{
			CollectionsManager.TierData[] table = TierTable;
			if (tier >= table.Length) { return false; }
			for (int i = 0; i < m_item_prefabs.Length; i++)
			{
				if (get_prize_count(i) < table[tier].get_required_prize_count(m_item_prefabs[i].Rarity)) { return false; }
			}
			return true;
		}

		if (tier >= LEGACY_MAX_TIER) { return false; }
		return count_complete_sets(-1) >= TierLimit;
	}

	/// <summary>
	/// Unlocks every tier whose requirement is met, raising the tier limit.
	/// </summary>
	public void unlock_available_tiers()
	{
		int bonus_level_before = BonusLevel;
		bool unlocked = false;
		while (is_tier_limit_increase_available())
		{
			int tier = Tier + 1;
			SaveSystemHelper.set_int(build_current_unlocked_tier_save_key(), tier);
			if (tier > get_highest_tier_ever_completed()) { SaveSystemHelper.set_int(build_highest_tier_ever_completed_save_key(), tier); }
			unlocked = true;
			if (on_tier_limit_unlock_event != null) { on_tier_limit_unlock_event(TierLimit); }
		}
		SaveSystemHelper.save_bool(build_tier_unlock_available_save_key(), false);
		if (!unlocked) { return; }

		if (on_update_tier_event != null) { on_update_tier_event(); }
		raise_bonus_level_change(bonus_level_before);
	}

	/// <summary>
	/// Buys one platinum tier, raising the tier limit by one; an error past the maximum.
	/// </summary>
	public void increment_platinum_tier()
	{
		if (PlatinumTierLimitMaxed)
		{
			Debug.LogError(string.Format("Collection({0}): platinum tier limit already reached", m_prize_line_identifier), this);
			return;
		}
		int bonus_level_before = BonusLevel;
		if (RefactorEnabled) { SaveSystemHelper.set_int(build_key("PlatinumTierCount"), PlatinumTierCount + 1); }
		else { SaveSystemHelper.set_int(build_current_unlocked_tier_save_key(), Tier + 1); }
		if (on_tier_limit_unlock_event != null) { on_tier_limit_unlock_event(TierLimit); }
		if (on_update_tier_event != null) { on_update_tier_event(); }
		raise_bonus_level_change(bonus_level_before);
	}

	public void unlock_collection()
	{
		bool was_locked = IsLocked;
		SaveSystemHelper.save_bool(build_key("Unlocked"), true);
		if (!was_locked) { return; }
		ShowNewBadge = true;
		if (on_collection_unlocked != null) { on_collection_unlocked(m_prize_line_identifier); }
	}

	/// <summary>
	/// True when selling one of the prize at index would lower the line's bonus level.
	/// </summary>
	public bool will_selling_lock_bonus(int index)
	{
		if (RefactorEnabled || get_prize_count(index) <= 0) { return false; }
		return Mathf.Min(count_complete_sets(index), TierLimit) < BonusLevel;
	}

	/// <summary>
	/// Sells one of the prize at index for its sell value (on_prize_sold_event); a prize not held
	/// raises on_prize_cannot_sell_event instead.
	/// </summary>
	public void sell_trinket(int index)
	{
		if (index < 0 || index >= m_item_prefabs.Length || get_prize_count(index) <= 0)
		{
			if (on_prize_cannot_sell_event != null) { on_prize_cannot_sell_event(); }
			return;
		}
		modify_prize_count(m_item_prefabs[index].ItemId, -1);
		if (on_prize_sold_event != null) { on_prize_sold_event(m_item_prefabs[index].SellValue); }
	}

	/// <summary>
	/// Complete sets held, counting the prize at one_less_index (if any) as one fewer.
	/// </summary>
	int count_complete_sets(int one_less_index)
	{
		if (m_item_prefabs.Length == 0) { return 0; }
		int sets = int.MaxValue;
		for (int i = 0; i < m_item_prefabs.Length; i++)
		{
			int count = get_prize_count(i) - (i == one_less_index ? 1 : 0);
			sets = Mathf.Min(sets, count);
		}
		return Mathf.Max(0, sets);
	}

	void raise_bonus_level_change(int bonus_level_before)
	{
		int bonus_level_now = BonusLevel;
		if (bonus_level_now == bonus_level_before) { return; }
		apply_bonus_level();
		if (on_prize_bonus_level_changed_event != null)
		{
			on_prize_bonus_level_changed_event(m_prize_line_identifier, bonus_level_before, bonus_level_now);
		}
	}
}
