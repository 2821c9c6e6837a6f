/*
 * Runs a three-reel slot machine: regular spins, free-spins sequences and double-or-nothing spins,
 * each picking a result, building the reel grid for JackpotMachineAnimation and raising static
 * callbacks. A result comes from a queue of scripted JackpotSlotMachineResult entries when a
 * matching one exists, and otherwise from a weighted random draw against a win chance that retunes
 * itself. Every RecalibrationFrequency unscripted spins the win chance is adjusted toward the
 * BonusSystem target, and every RecalibrationFrequency wins the weights of dynamic payouts are
 * nudged toward DesiredWinValueAverage. init must run before anything else, because it finds the
 * icons and payouts that load, spin and save all depend on; state is written by save on shutdown
 * and before each game save.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public class JackpotSlotMachine : MonoBehaviourSingleton<JackpotSlotMachine> {
	/// <summary>
	/// One weighted way a spin can end: the animation end type plus where the three final icons
	/// land, FinalIconColumns[k] and FinalIconRows[k] giving the grid cell for final icon k, so
	/// each array needs at least three entries, columns below 3 and rows below 30.
	/// </summary>
	[Serializable]
	private class EndTypeData : IWeightedObject {
		[SerializeField]
		private SlotMachineAnimationEndType m_end_type;

		[SerializeField]
		private int[] m_final_icon_columns;

		[SerializeField]
		private int[] m_final_icon_rows;

		[SerializeField]
		private float m_weight = 1f;

		public SlotMachineAnimationEndType EndType {
			get {
				return this.m_end_type;
			}
		}

		public float Weight {
			get {
				return this.m_weight;
			}
		}

		public int[] FinalIconRows {
			get {
				return this.m_final_icon_rows;
			}
		}

		public int[] FinalIconColumns {
			get {
				return this.m_final_icon_columns;
			}
		}
	}

	/// <summary>
	/// A weighted outcome for a losing spin: how many free-spins icons it shows and the payout
	/// whose icons are displayed; the serialized weight is replaced in init by the value read from
	/// ABVariables under LeanplumID.
	/// </summary>
	[Serializable]
	private class FreeSpinsWeight : IWeightedObject {
		[SerializeField]
		public int NumIcons;
		[SerializeField]
		public string LeanplumID;
		[SerializeField]
		public JackpotSlotMachinePayout Payout;
		[SerializeField]
		private float m_weight;
		public float Weight
		{
			get
			{
				return this.m_weight;
			}
			set
			{
				this.m_weight = value;
			}
		}
	}
	public const int SPIN_COST = 1;
	public const int NUM_FREE_SPINS = 5;
	private const string FREE_SPINS_POINTS_SAVE_KEY = "SlotMachine::FreeSpinsPoints";
	private const string SPINS_SAVE_KEY = "SlotMachine::Spins";
	private const string DOUBLE_OR_NOTHING_SPIN_COUNT_SAVE_KEY = "SlotMachine::DoubleOrNothingSpinCount";
	private const string SPIN_COUNT_SAVE_KEY = "SlotMachine::SpinCount";
	private const string WINNING_SPIN_COUNT_SAVE_KEY = "SlotMachine::WinningSpinCount";
	private const string WIN_PERCENTAGE_SAVE_KEY = "SlotMachine::WinPercentage";
	private const string LAST_WIN_PERCENTAGE_SAVE_KEY = "SlotMachine::LastWinPercentageCalibration";
	private const string WIN_VALUE_AVERAGE_SAVE_KEY = "SlotMachine::WinValueAverage";
	private const string DESIRED_VALUE_AVERAGE_SAVE_KEY = "SlotMachine::DesiredValueAverage";
	private const string LAST_WIN_VALUE_MODIFIER_SAVE_KEY = "SlotMachine::LastWinValueModifier";
	private const string NUM_QUEUED_PAYOUTS_SAVE_KEY = "SlotMachine::NumQueuedPayouts";
	private const string DOUBLE_OR_NOTHING_RESULTS_INDEX_SAVE_KEY = "SlotMachine::DoubleOrNothingResults::Index";
	/// <summary>
	/// Formatted with the results index 0..3, giving one save key per stored double-or-nothing
	/// outcome.
	/// </summary>
	private const string DOUBLE_OR_NOTHING_RESULTS_ARRAY_SAVE_KEY = "SlotMachine::DoubleOrNothingResults::Array{0}";
	private const int DOUBLE_OR_NOTHING_RESULTS_COUNT = 4;
	private const float DOUBLE_OR_NOTHING_CHANCE = 0.5f;
	/// <summary>
	/// Turns the gap between desired and observed average win value into a fractional weight
	/// change: a gap of 4 becomes 0.04, a 4% change.
	/// </summary>
	private const float WIN_VALUE_WEIGHT_MODIFIER_CONVERSION_FACTOR = 0.01f;
	public static System.Action<bool, JackpotSlotMachinePayout> on_spin_result_double_or_nothing;
	public static System.Action<string> on_free_spins_triggered;
	/// <summary>
	/// Arguments are whether the spin won, whether it came from a free-spins sequence (true) or a
	/// regular spin (false), the winning payout or null, and the end type played.
	/// </summary>
	public static System.Action<bool, bool, JackpotSlotMachinePayout, SlotMachineAnimationEndType> on_spin_result = null;
	public static event System.Action<int> on_jackpot_slot_machine_spins_changed_event;
	/// <summary>
	/// Drawn by weight for each spin unless spin() is given an explicit end type, in which case the
	/// first entry with that type is used.
	/// </summary>
	[SerializeField]
	private JackpotSlotMachine.EndTypeData[] m_spin_end_type_weights;
	[SerializeField]
	private JackpotSlotMachine.FreeSpinsWeight[] m_free_spins_weights;
	/// <summary>
	/// Bounds for LastWinPercentageCalibration, which is the chance actually passed to chance_check
	/// on unscripted spins.
	/// </summary>
	[SerializeField]
	private float m_win_percentage_min = 0.1f;
	[SerializeField]
	private float m_win_percentage_max = 0.9f;
	[SerializeField]
	private JackpotSlotMachineIcon[] m_slot_default_primary;
	[SerializeField]
	private JackpotSlotMachineIcon[] m_slot_default_secondary;
	[SerializeField]
	private GameObject m_payout_parent;
	/// <summary>
	/// Scripted results given to a brand new player in place of a saved queue.
	/// </summary>
	[SerializeField]
	private JackpotSlotMachineResult[] m_default_queued_payouts;
	private JackpotSlotMachineIcon[] m_icons;
	private NamedValueInt m_spins_named_value;
	private bool m_debug_force_loss;
	private int m_double_or_nothing_results_index;
	private JackpotSlotMachinePayout m_last_payout;
	/// <summary>
	/// Scripted results consumed ahead of random draws; spin, spin_free_spins_sequence and
	/// spin_double_or_nothing each take only entries of their own ResultType, and the whole list is
	/// written by save.
	/// </summary>
	[SerializeField]
	private List<JackpotSlotMachineResult> m_queued_spins = new List<JackpotSlotMachineResult>();
	/// <summary>
	/// A batch of four precomputed double-or-nothing outcomes read in order through
	/// m_double_or_nothing_results_index and rebuilt when used up.
	/// </summary>
	private List<bool> m_double_or_nothing_results = new List<bool>();
	/// <summary>
	/// Together with m_called_machine_pause, records whether the camera is at the slot machine and
	/// whether this class paused the machine, so only its own pause is undone.
	/// </summary>
	private bool m_moved_into_slot_machine;
	private bool m_called_machine_pause;
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public void debug_force_free_spins()
	{
		UnityEngine.Debug.LogWarning("JackpotSlotMachine: Forcing Free Spins Sequence!");
		this.HasFreeSpins = true;
		this.m_debug_force_loss = true;
	}

	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public void debug_clear_queued_spins()
	{
		this.m_queued_spins.Clear();
	}

	/// <summary>
	/// Compares the first icon of each queued result against the range L..T inclusive, so the
	/// answer depends on the declaration order of JackpotSlotMachineIconType.
	/// </summary>
	public bool is_any_letter_spin_result_queued()
	{
		for (int i = 0; i < this.m_queued_spins.Count; i++) {
			if (this.m_queued_spins[i].Icons[0] >= JackpotSlotMachineIconType.L && this.m_queued_spins[i].Icons[0] <= JackpotSlotMachineIconType.T) {
				return true;
			}
		}
		return false;
	}

	public bool is_letter_spin_result_queued(JackpotSlotMachineIconType icon)
	{
		for (int i = 0; i < this.m_queued_spins.Count; i++) {
			if (this.m_queued_spins[i].Icons[0] == icon) {
				return true;
			}
		}
		return false;
	}

	public bool is_spin_result_queued(JackpotSlotMachineResult result)
	{
		for (int i = 0; i < this.m_queued_spins.Count; i++) {
			if (this.m_queued_spins[i] == result) {
				return true;
			}
		}
		return false;
	}

	public void enqueue_spin_result(JackpotSlotMachineResult result)
	{
		this.m_queued_spins.Add(result);
	}

	/// <summary>
	/// Order matters: icons, payouts and the Spins named value must exist before load, which reads
	/// into Payouts and writes Spins through m_spins_named_value.
	/// </summary>
	public void init()
	{
		this.WinningsItems = new List<ItemCollectableID>();
		this.m_icons = base.GetComponentsInChildren<JackpotSlotMachineIcon>();
		this.Payouts = this.m_payout_parent.GetComponentsInChildren<JackpotSlotMachinePayout>();
		// Overwrites every serialized free-spins weight with the remotely configured float for its
		// LeanplumID.
		for (int i = 0; i < this.m_free_spins_weights.Length; i++) {
			this.m_free_spins_weights[i].Weight = (float)ABVariables.get_float(this.m_free_spins_weights[i].LeanplumID, null);
		}
		this.m_spins_named_value = NamedValueRegistry.Root.set_int("JackpotSlotMachine.Spins", 0);
		this.load();
		MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.set_default_icons(this.m_slot_default_primary, this.m_slot_default_secondary);
		// Subscriptions are removed again in shutdown; calling init twice without shutdown would
		// subscribe twice.
		JackpotCameraAnimation.on_main_screen_to_slot_machine_event += this.on_main_screen_to_slot_machine_listener;
		JackpotCameraAnimation.on_slot_machine_to_main_screen_event += this.on_slot_machine_to_main_screen_listener;
		Main.on_before_save_event += this.on_before_save_listener;
	}

	/// <summary>
	/// Saves, as the machine's info is saved at its shutdown, so that the next init loads what the player had, and
	/// removes what init added.
	/// </summary>
	public void shutdown()
	{
		this.save();
		JackpotCameraAnimation.on_main_screen_to_slot_machine_event -= this.on_main_screen_to_slot_machine_listener;
		JackpotCameraAnimation.on_slot_machine_to_main_screen_event -= this.on_slot_machine_to_main_screen_listener;
		Main.on_before_save_event -= this.on_before_save_listener;
	}

	/// <summary>
	/// Zero or negative amounts are ignored, so the event only reports additions; spin() reports
	/// its own decrement with -1.
	/// </summary>
	public void add_spins(int num_spins)
	{
		if (num_spins <= 0) {
			return;
		}
		this.Spins += num_spins;
		if (JackpotSlotMachine.on_jackpot_slot_machine_spins_changed_event != null) {
			JackpotSlotMachine.on_jackpot_slot_machine_spins_changed_event(num_spins);
		}
	}

	/// <summary>
	/// Ends a free-spins sequence and clears the currency totals it gathered; when the meter is
	/// full the max is subtracted so overflow carries on, e.g. 57 points with max 50 leaves 7 and
	/// sets Previous to 50.
	/// </summary>
	public void use_free_spins()
	{
		this.HasFreeSpins = false;
		this.WinningsPrimaryCurrency = 0;
		this.WinningsPremiumCurrency = 0;
		// Free spins forced through a debug call or three free-spins icons can start with the
		// meter below max, in which case the points are kept.
		if (this.FreeSpinsPoints >= this.FreeSpinsPointsMax) {
			this.FreeSpinsPointsPrevious = this.FreeSpinsPointsMax;
			this.FreeSpinsPoints -= this.FreeSpinsPointsMax;
		}
	}

	/// <summary>
	/// Plays one spin of a free-spins sequence: unlike spin() it takes no spin from Spins, does not
	/// touch the win statistics, and adds to the winnings instead of resetting them, so totals
	/// build up across the sequence until use_free_spins.
	/// </summary>
	public void spin_free_spins_sequence(JackpotSlotMachinePayout winning_payout = null)
	{
		// Static settings shared by all payouts and icons, switched before any weighted draw here;
		// spin() sets them back to Default.
		JackpotSlotMachinePayout.WeightType = JackpotSlotMachineWeightType.FreeSpinsSequence;
		JackpotSlotMachineIcon.WeightType = JackpotSlotMachineWeightType.FreeSpinsSequence;
		// Only a queued FreeSpins entry is used here, wherever it sits in the queue, and only when
		// no payout was passed in.
		int queued_spin_index = this.m_queued_spins.FindIndex((JackpotSlotMachineResult x) => x.ResultType == JackpotSlotMachineResultType.FreeSpins);
		this.FinalIcons = null;
		bool is_win;
		// A queued entry fixes the icons shown; it counts as a win only if some payout matches
		// those icons.
		if (winning_payout == null && queued_spin_index >= 0) {
			winning_payout = this.get_payout(this.m_queued_spins[queued_spin_index].Icons);
			this.FinalIcons = this.m_queued_spins[queued_spin_index].Icons;
			is_win = (winning_payout != null);
			this.m_queued_spins.RemoveAt(queued_spin_index);
		} else {
			// A payout passed in forces a win; otherwise the calibrated chance decides.
			is_win = ((winning_payout == null) ? GameHelper.chance_check(this.LastWinPercentageCalibration, string.Empty) : true);
		}
		JackpotSlotMachine.EndTypeData end_type_data = WeightedObjectHelper.get_random_weighted_entry<JackpotSlotMachine.EndTypeData>(this.m_spin_end_type_weights);
		if (is_win) {
			if (winning_payout == null) {
				winning_payout = WeightedObjectHelper.get_random_weighted_entry<JackpotSlotMachinePayout>(this.Payouts);
			}
			// Adds to, rather than replaces, the winnings of earlier spins in the sequence.
			this.WinningsPrimaryCurrency += winning_payout.PrimaryCurrency;
			this.WinningsPremiumCurrency += winning_payout.PremiumCurrency;
			if (this.FinalIcons == null) {
				this.FinalIcons = winning_payout.generate_payout_icons(end_type_data.EndType != SlotMachineAnimationEndType.Default);
			}
		} else if (this.FinalIcons == null) {
			this.FinalIcons = this.generate_losing_payout_icons();
		}
		JackpotSlotMachineIcon[,] spin_icons = this.generate_spin_icons(this.FinalIcons, end_type_data);
		MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.spin(spin_icons, end_type_data.EndType);
		if (JackpotSlotMachine.on_spin_result != null) {
			JackpotSlotMachine.on_spin_result(is_win, true, winning_payout, end_type_data.EndType);
		}
	}

	/// <summary>
	/// The result comes, in order of priority, from: the very first double-or-nothing spin ever,
	/// counted across saves, which always wins; a DoubleOrNothing entry at the head of the queue,
	/// won when its first icon is Double; otherwise the next precomputed outcome.
	/// </summary>
	public void spin_double_or_nothing()
	{
		bool won;
		if (this.DoubleOrNothingSpinCount == 0) {
			won = true;
		} else if (this.m_queued_spins.Count > 0 && this.m_queued_spins[0].ResultType == JackpotSlotMachineResultType.DoubleOrNothing) {
			won = (this.m_queued_spins[0].Icons[0] == JackpotSlotMachineIconType.Double);
			this.m_queued_spins.RemoveAt(0);
		} else {
			won = this.get_next_double_or_nothing_result();
		}
		if (JackpotSlotMachine.on_spin_result_double_or_nothing != null) {
			// Passes the payout from the last regular spin, which is the amount at stake.
			JackpotSlotMachine.on_spin_result_double_or_nothing(won, this.m_last_payout);
		}
		MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.spin_double_or_nothing(won);
		this.DoubleOrNothingSpinCount++;
	}

	/// <summary>
	/// Plays one regular spin and costs one from Spins; callers pass a payout to force a win or an
	/// end type to force that animation, and the zoom types go to the camera animation.
	/// </summary>
	public void spin(JackpotSlotMachinePayout winning_payout = null, SlotMachineAnimationEndType end_type = SlotMachineAnimationEndType.Invalid, SlotMachineZoomInType zoom_in_type = SlotMachineZoomInType.Default, SlotMachineZoomOutType zoom_out_type = SlotMachineZoomOutType.Default)
	{
		JackpotSlotMachinePayout.WeightType = JackpotSlotMachineWeightType.Default;
		JackpotSlotMachineIcon.WeightType = JackpotSlotMachineWeightType.Default;
		int queued_spin_index = this.m_queued_spins.FindIndex((JackpotSlotMachineResult x) => x.ResultType == JackpotSlotMachineResultType.Spin);
		this.FinalIcons = null;
		bool is_win;
		// Only in debug builds: debug_force_free_spins sets this so the spin right after it loses.
		if (UnityEngine.Debug.isDebugBuild && this.m_debug_force_loss) {
			is_win = false;
			this.m_debug_force_loss = false;
		} else if (winning_payout == null && queued_spin_index >= 0) {
			JackpotSlotMachineIconType[] icons = this.m_queued_spins[queued_spin_index].Icons;
			winning_payout = this.get_payout(icons);
			this.FinalIcons = icons;
			// A queued result showing any free-spins icon is never paid as a win, even if its
			// icons match a payout; its free-spins icons are added as meter points instead.
			is_win = (winning_payout != null && !icons.Contains(JackpotSlotMachineIconType.FreeSpins));
			this.m_queued_spins.RemoveAt(queued_spin_index);
			this.add_free_spins_points(Array.FindAll<JackpotSlotMachineIconType>(this.FinalIcons, (JackpotSlotMachineIconType x) => x == JackpotSlotMachineIconType.FreeSpins).Length);
			// DoubleOrNothing entries queued ahead of the spin just used are dropped; walking
			// backwards from the removed slot keeps the lower indices valid while removing.
			for (int i = queued_spin_index - 1; i >= 0; i--) {
				if (this.m_queued_spins[i].ResultType == JackpotSlotMachineResultType.DoubleOrNothing) {
					this.m_queued_spins.RemoveAt(i);
				}
			}
		} else {
			is_win = ((winning_payout == null) ? GameHelper.chance_check(this.LastWinPercentageCalibration, string.Empty) : true);
		}
		JackpotSlotMachine.EndTypeData endTypeData = null;
		// Anticipation end types also force the anticipation zoom-in, overriding the zoom_in_type
		// argument.
		if (end_type == SlotMachineAnimationEndType.Invalid) {
			endTypeData = WeightedObjectHelper.get_random_weighted_entry<JackpotSlotMachine.EndTypeData>(this.m_spin_end_type_weights);
			if (endTypeData.EndType == SlotMachineAnimationEndType.Anticipation01 || endTypeData.EndType == SlotMachineAnimationEndType.Anticipation02) {
				zoom_in_type = SlotMachineZoomInType.Anticipation;
			}
		} else {
			// First throws if no configured entry has the requested end type.
			endTypeData = this.m_spin_end_type_weights.First((JackpotSlotMachine.EndTypeData x) => x.EndType == end_type);
		}
		// Currency winnings are reset for each regular spin, unlike the free-spins sequence; item
		// IDs from item payouts are appended to WinningsItems.
		this.WinningsPrimaryCurrency = 0;
		this.WinningsPremiumCurrency = 0;
		if (is_win) {
			if (winning_payout == null) {
				winning_payout = WeightedObjectHelper.get_random_weighted_entry<JackpotSlotMachinePayout>(this.Payouts);
			}
			this.WinningsPrimaryCurrency = winning_payout.PrimaryCurrency;
			this.WinningsPremiumCurrency = winning_payout.PremiumCurrency;
			JackpotSlotMachinePayoutItems payout_items = winning_payout as JackpotSlotMachinePayoutItems;
			if (payout_items != null) {
				foreach (ItemCollectable current in payout_items.RewardObjects) {
					if (current != null) {
						this.WinningsItems.Add(current.ItemCollectableID);
					}
				}
			}
			if (this.FinalIcons == null) {
				this.FinalIcons = winning_payout.generate_payout_icons(endTypeData.EndType != SlotMachineAnimationEndType.Default);
			}
		} else if (this.FinalIcons == null) {
			// A losing spin draws a free-spins outcome: 1 or 2 icons add meter points, 3 icons
			// start free spins, and 0 or fewer gives a plain losing row.
			this.FinalIcons = this.get_random_free_spins_icons(endTypeData.EndType != SlotMachineAnimationEndType.Default);
		}
		JackpotSlotMachineIcon[,] spin_icons = this.generate_spin_icons(this.FinalIcons, endTypeData);
		MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.spin(spin_icons, endTypeData.EndType);
		this.CameraZoomOutType = zoom_out_type;
		MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_slot_machine_zoom_in(zoom_in_type);
		this.Spins--;
		if (JackpotSlotMachine.on_jackpot_slot_machine_spins_changed_event != null) {
			JackpotSlotMachine.on_jackpot_slot_machine_spins_changed_event(-1);
		}
		// Scripted spins are left out of SpinCount and the running averages, so queued results do
		// not shift the calibration.
		if (queued_spin_index < 0) {
			this.SpinCount++;
			int window_count = this.SpinCount % this.RecalibrationFrequency;
			if (window_count == 0) {
				window_count = this.RecalibrationFrequency;
			}
			// Running average over a window of RecalibrationFrequency spins: window_count cycles 1..10, so
			// on the first spin of each window the old value gets weight 0 and is replaced. With
			// window_count = 3, WinPercentage 0.5 and a win, the result is (0.5 * 2 + 1) / 3 = 0.667.
			this.WinPercentage = (this.WinPercentage * (float)(window_count - 1) + (is_win ? 1f : 0f)) / (float)window_count;
			if (is_win) {
				this.WinningSpinCount++;
				window_count = this.WinningSpinCount % this.RecalibrationFrequency;
				if (window_count == 0) {
					window_count = this.RecalibrationFrequency;
				}
				// Same windowed average as WinPercentage, but over winning spins and their payout
				// WinValue.
				this.WinValueAverage = (this.WinValueAverage * (float)(window_count - 1) + winning_payout.WinValue) / (float)window_count;
			}
			this.update_value_recalibration(is_win);
		}
		this.m_last_payout = winning_payout;
		if (JackpotSlotMachine.on_spin_result != null) {
			JackpotSlotMachine.on_spin_result(is_win, false, winning_payout, endTypeData.EndType);
		}
	}

	public int RecalibrationFrequency {
		get;
		private set;
	}

	public int DoubleOrNothingSpinCount {
		get;
		private set;
	}

	public int SpinCount {
		get;
		private set;
	}

	public int WinningSpinCount {
		get;
		private set;
	}

	public float WinPercentage {
		get;
		private set;
	}

	public float LastWinPercentageCalibration {
		get;
		private set;
	}

	public float WinValueAverage {
		get;
		private set;
	}

	public float DesiredWinValueAverage {
		get;
		private set;
	}

	public float LastWinValueModifier {
		get;
		private set;
	}

	public SlotMachineZoomOutType CameraZoomOutType {
		get;
		private set;
	}

	public List<JackpotSlotMachinePayout> FreeSpinsWinningPayouts {
		get;
		private set;
	}

	/// <summary>
	/// Target win chance read live from BonusSystem; load also uses it as the default for the saved
	/// win percentage and calibration.
	/// </summary>
	public float DesiredWinPercentage {
		get {
			return MonoBehaviourSingleton<BonusSystem>.Instance.JackpotSlotsWinChance.Value;
		}
	}

	public JackpotSlotMachinePayout[] Payouts {
		get;
		private set;
	}

	public bool HasFreeSpins {
		get;
		private set;
	}

	public int FreeSpinsPoints {
		get;
		private set;
	}

	public int FreeSpinsPointsPrevious {
		get;
		private set;
	}

	public int FreeSpinsPointsMax {
		get;
		private set;
	}

	public int WinningsPrimaryCurrency {
		get;
		set;
	}

	public int WinningsPremiumCurrency {
		get;
		set;
	}

	public List<ItemCollectableID> WinningsItems {
		get;
		private set;
	}

	public bool HasWinnings {
		get {
			return this.HasCurrencyWinnings || this.WinningsItems.Count > 0;
		}
	}

	public bool HasCurrencyWinnings {
		get {
			return this.WinningsPrimaryCurrency > 0 || this.WinningsPremiumCurrency > 0;
		}
	}

	public JackpotSlotMachineIconType[] FinalIcons {
		get;
		private set;
	}

	public int Spins {
		get {
			return this.m_spins_named_value.get_value();
		}
		private set {
			this.m_spins_named_value.set_value(value);
		}
	}

	/// <summary>
	/// Points divided by max; it can go above 1 while points exceed the max before use_free_spins
	/// runs.
	/// </summary>
	public float FreeSpinsPercentComplete {
		get {
			return (float)this.FreeSpinsPoints / (float)this.FreeSpinsPointsMax;
		}
	}

	/// <summary>
	/// Post-increments the index so the next call reads the next outcome; when the index is past
	/// the batch a new batch is built and its element 0 returned, leaving the index at 1.
	/// </summary>
	private bool get_next_double_or_nothing_result()
	{
		int index = this.m_double_or_nothing_results_index++;
		if (!this.m_double_or_nothing_results.is_index_valid(index)) {
			this.reset_double_or_nothing_results();
			index = this.m_double_or_nothing_results_index++;
		}
		return this.m_double_or_nothing_results[index];
	}

	/// <summary>
	/// Capping each outcome at two in a batch of four always yields exactly two wins and two losses
	/// in random order, e.g. a first two draws of win, win force the last two to losses.
	/// </summary>
	private void reset_double_or_nothing_results()
	{
		this.m_double_or_nothing_results_index = 0;
		this.m_double_or_nothing_results.Clear();
		for (int i = 0; i < DOUBLE_OR_NOTHING_RESULTS_COUNT; i++) {
			bool won;
			int max_per_outcome = Mathf.FloorToInt(2f);
			if (this.m_double_or_nothing_results.FindAll((bool x) => x == true).Count >= max_per_outcome) {
				won = false;
			} else if (this.m_double_or_nothing_results.FindAll((bool x) => !x).Count >= max_per_outcome) {
				won = true;
			} else {
				won = GameHelper.chance_check(DOUBLE_OR_NOTHING_CHANCE, string.Empty);
			}
			this.m_double_or_nothing_results.Add(won);
		}
	}

	/// <summary>
	/// Loads statistics and queue from the save system with defaults for missing keys;
	/// RecalibrationFrequency, FreeSpinsPointsMax and the starting DesiredWinValueAverage are fixed
	/// here, not read from the save.
	/// </summary>
	private void load()
	{
		if (StateScript.IsNewPlayer) {
			// A new player gets the default scripted queue; otherwise each queued result is
			// rebuilt from the same index key that save wrote it under.
			this.m_queued_spins.AddRange(this.m_default_queued_payouts);
		} else {
			int count = SaveSystemHelper.get_int(NUM_QUEUED_PAYOUTS_SAVE_KEY, 0);
			for (int i = 0; i < count; i++) {
				this.m_queued_spins.Add(new JackpotSlotMachineResult(i.ToString()));
			}
		}
		this.Spins = SaveSystemHelper.get_int(SPINS_SAVE_KEY, 0);
		this.FreeSpinsPoints = SaveSystemHelper.get_int(FREE_SPINS_POINTS_SAVE_KEY, 0);
		this.FreeSpinsPointsPrevious = this.FreeSpinsPoints;
		this.RecalibrationFrequency = Mathf.FloorToInt(10f);
		this.DesiredWinValueAverage = 10f;
		this.FreeSpinsPointsMax = 50;
		this.DoubleOrNothingSpinCount = SaveSystemHelper.get_int(DOUBLE_OR_NOTHING_SPIN_COUNT_SAVE_KEY, 0);
		this.SpinCount = SaveSystemHelper.get_int(SPIN_COUNT_SAVE_KEY, 0);
		this.WinningSpinCount = SaveSystemHelper.get_int(WINNING_SPIN_COUNT_SAVE_KEY, 0);
		// Missing win statistics default to the current targets, so a first calibration starts
		// from the desired chance rather than zero.
		this.WinPercentage = SaveSystemHelper.get_float(WIN_PERCENTAGE_SAVE_KEY, this.DesiredWinPercentage);
		this.LastWinPercentageCalibration = SaveSystemHelper.get_float(LAST_WIN_PERCENTAGE_SAVE_KEY, this.DesiredWinPercentage);
		this.WinValueAverage = SaveSystemHelper.get_float(WIN_VALUE_AVERAGE_SAVE_KEY, this.DesiredWinValueAverage);
		this.DesiredWinValueAverage = SaveSystemHelper.get_float(DESIRED_VALUE_AVERAGE_SAVE_KEY, this.DesiredWinValueAverage);
		this.LastWinValueModifier = SaveSystemHelper.get_float(LAST_WIN_VALUE_MODIFIER_SAVE_KEY, 0f);
		Array.ForEach<JackpotSlotMachinePayout>(this.Payouts, delegate(JackpotSlotMachinePayout x) {
			x.load();
		});
		// When any payout reports its default weight changed, the value averaging is restarted and
		// every payout weight reset to its default, discarding learned adjustments.
		for (int j = 0; j < this.Payouts.Length; j++) {
			if (this.Payouts[j].HasDefaultWeightChanged) {
				this.WinValueAverage = this.DesiredWinValueAverage;
				this.LastWinValueModifier = 0f;
				this.WinValueAverage = this.DesiredWinValueAverage;
				Array.ForEach<JackpotSlotMachinePayout>(this.Payouts, delegate(JackpotSlotMachinePayout x) {
					x.Weight = x.DefaultWeight;
				});
				break;
			}
		}
		// Restores the saved double-or-nothing batch and position; without a saved index a fresh
		// batch is built.
		if (SaveSystemHelper.has_key(DOUBLE_OR_NOTHING_RESULTS_INDEX_SAVE_KEY)) {
			this.m_double_or_nothing_results_index = SaveSystemHelper.get_int(DOUBLE_OR_NOTHING_RESULTS_INDEX_SAVE_KEY, 0);
			for (int k = 0; k < DOUBLE_OR_NOTHING_RESULTS_COUNT; k++) {
				this.m_double_or_nothing_results.Add(SaveSystemHelper.load_bool(string.Format(DOUBLE_OR_NOTHING_RESULTS_ARRAY_SAVE_KEY, k.ToString()), false));
			}
		} else {
			this.reset_double_or_nothing_results();
		}
	}

	/// <summary>
	/// Writes the state load reads; the queue count is stored first so load knows how many index
	/// keys to read back.
	/// </summary>
	private void save()
	{
		SaveSystemHelper.set_int(NUM_QUEUED_PAYOUTS_SAVE_KEY, this.m_queued_spins.Count);
		for (int i = 0; i < this.m_queued_spins.Count; i++) {
			this.m_queued_spins[i].save(i.ToString());
		}
		SaveSystemHelper.set_int(SPINS_SAVE_KEY, this.Spins);
		SaveSystemHelper.set_int(FREE_SPINS_POINTS_SAVE_KEY, this.FreeSpinsPoints);
		SaveSystemHelper.set_int(DOUBLE_OR_NOTHING_SPIN_COUNT_SAVE_KEY, this.DoubleOrNothingSpinCount);
		SaveSystemHelper.set_int(SPIN_COUNT_SAVE_KEY, this.SpinCount);
		SaveSystemHelper.set_int(WINNING_SPIN_COUNT_SAVE_KEY, this.WinningSpinCount);
		SaveSystemHelper.set_float(WIN_PERCENTAGE_SAVE_KEY, this.WinPercentage);
		SaveSystemHelper.set_float(LAST_WIN_PERCENTAGE_SAVE_KEY, this.LastWinPercentageCalibration);
		SaveSystemHelper.set_float(WIN_VALUE_AVERAGE_SAVE_KEY, this.WinValueAverage);
		SaveSystemHelper.set_float(DESIRED_VALUE_AVERAGE_SAVE_KEY, this.DesiredWinValueAverage);
		SaveSystemHelper.set_float(LAST_WIN_VALUE_MODIFIER_SAVE_KEY, this.LastWinValueModifier);
		Array.ForEach<JackpotSlotMachinePayout>(this.Payouts, delegate(JackpotSlotMachinePayout x) {
			x.save();
		});
		SaveSystemHelper.set_int(DOUBLE_OR_NOTHING_RESULTS_INDEX_SAVE_KEY, this.m_double_or_nothing_results_index);
		// Reads four results by index, which load always provides through either the saved batch
		// or reset_double_or_nothing_results.
		for (int j = 0; j < DOUBLE_OR_NOTHING_RESULTS_COUNT; j++) {
			SaveSystemHelper.save_bool(string.Format(DOUBLE_OR_NOTHING_RESULTS_ARRAY_SAVE_KEY, j.ToString()), this.m_double_or_nothing_results[j]);
		}
	}

	/// <summary>
	/// Called only after unscripted spins. Win-chance example: desired 0.4, observed 0.3 and last
	/// calibration 0.4 give 0.4 - 0.3 + 0.4 = 0.5, then clamped to the min/max range.
	/// </summary>
	private void update_value_recalibration(bool winning_spin_count_changed)
	{
		if (this.SpinCount != 0 && this.SpinCount % this.RecalibrationFrequency == 0) {
			this.LastWinPercentageCalibration = this.DesiredWinPercentage - this.WinPercentage + this.LastWinPercentageCalibration;
			this.LastWinPercentageCalibration = Mathf.Clamp(this.LastWinPercentageCalibration, this.m_win_percentage_min, this.m_win_percentage_max);
			// The window restarts here, and the average in spin() also restarts on the next spin
			// because window_count becomes 1.
			this.WinPercentage = 0f;
		}
		// Value retuning runs only on a spin that was itself a win and made WinningSpinCount a
		// multiple of RecalibrationFrequency.
		if (winning_spin_count_changed && this.WinningSpinCount != 0 && this.WinningSpinCount % this.RecalibrationFrequency == 0) {
			this.LastWinValueModifier = (this.DesiredWinValueAverage - this.WinValueAverage) * WIN_VALUE_WEIGHT_MODIFIER_CONVERSION_FACTOR;
			this.WinValueAverage = 0f;
			for (int i = 0; i < this.Payouts.Length; i++) {
				JackpotSlotMachinePayout payout = this.Payouts[i];
				if (!payout.IsWeightDynamic) {
					continue;
				}
				// Example: desired 10 and average 14 give a modifier of -0.04, so dynamic payouts
				// worth 10 or more are multiplied by 0.96 and cheaper ones by 1.04, moving future
				// wins toward the target.
				if (payout.WinValue >= this.DesiredWinValueAverage) {
					payout.Weight *= 1f + this.LastWinValueModifier;
				} else {
					payout.Weight *= 1f - this.LastWinValueModifier;
				}
			}
		}
	}

	/// <summary>
	/// Picks a weighted free-spins outcome for a losing spin and returns the icons to show; as a
	/// side effect it may add meter points or set HasFreeSpins.
	/// </summary>
	private JackpotSlotMachineIconType[] get_random_free_spins_icons(bool force_anticipation_placements)
	{
		JackpotSlotMachine.FreeSpinsWeight random_weighted_entry = WeightedObjectHelper.get_random_weighted_entry<JackpotSlotMachine.FreeSpinsWeight>(this.m_free_spins_weights);
		JackpotSlotMachineIconType[] result;
		if (random_weighted_entry.NumIcons <= 0) {
			result = this.generate_losing_payout_icons();
		} else if (random_weighted_entry.NumIcons > 3) {
			result = null;
		} else {
			// Three icons start free spins directly without adding points; one or two icons feed
			// the meter instead.
			if (random_weighted_entry.NumIcons == 3) {
				this.HasFreeSpins = true;
				if (JackpotSlotMachine.on_free_spins_triggered != null) {
					JackpotSlotMachine.on_free_spins_triggered("AllSymbols");
				}
			} else {
				this.add_free_spins_points(random_weighted_entry.NumIcons);
			}
			result = random_weighted_entry.Payout.generate_payout_icons(force_anticipation_placements);
		}
		return result;
	}

	/// <summary>
	/// Records the previous value before adding, so callers can see the change; reaching the max
	/// sets HasFreeSpins and fires the trigger callback, and more points keep adding past the max.
	/// </summary>
	private void add_free_spins_points(int free_spins_points)
	{
		if (free_spins_points == 0) {
			return;
		}
		this.FreeSpinsPointsPrevious = this.FreeSpinsPoints;
		this.FreeSpinsPoints += free_spins_points;
		if (this.FreeSpinsPoints >= this.FreeSpinsPointsMax) {
			this.HasFreeSpins = true;
			if (JackpotSlotMachine.on_free_spins_triggered != null) {
				JackpotSlotMachine.on_free_spins_triggered("MeterFull");
			}
		}
	}

	/// <summary>
	/// Returns the first payout in Payouts order whose is_equal accepts the icons, or null when
	/// none does.
	/// </summary>
	private JackpotSlotMachinePayout get_payout(JackpotSlotMachineIconType[] icons)
	{
		foreach (JackpotSlotMachinePayout payout in this.Payouts) {
			if (payout.is_equal(icons)) {
				return payout;
			}
		}
		return null;
	}

	/// <summary>
	/// Redraws all three icons until no payout matches them, so the loop only ends when the
	/// weighted icons can form a non-paying row.
	/// </summary>
	private JackpotSlotMachineIconType[] generate_losing_payout_icons()
	{
		JackpotSlotMachineIconType[] icons = new JackpotSlotMachineIconType[3];
		bool is_losing = false;
		do {
			icons[0] = WeightedObjectHelper.get_random_weighted_entry<JackpotSlotMachineIcon>(this.m_icons).IconType;
			icons[1] = WeightedObjectHelper.get_random_weighted_entry<JackpotSlotMachineIcon>(this.m_icons).IconType;
			icons[2] = WeightedObjectHelper.get_random_weighted_entry<JackpotSlotMachineIcon>(this.m_icons).IconType;
			is_losing = true;
			foreach (JackpotSlotMachinePayout payout in this.Payouts) {
				if (payout.is_equal(icons)) {
					is_losing = false;
				}
			}
		} while (!is_losing);
		return icons;
	}

	/// <summary>
	/// Builds a 3-column by 30-row grid of icons for the reel animation and places the three final
	/// icons at the cells named by the end type.
	/// </summary>
	private JackpotSlotMachineIcon[,] generate_spin_icons(JackpotSlotMachineIconType[] final_icons, JackpotSlotMachine.EndTypeData end_type_data)
	{
		JackpotSlotMachineIcon[,] spin_icons = new JackpotSlotMachineIcon[3, 30];
		for (int i = 0; i < spin_icons.GetLength(0); i++) {
			// Random fill starts at row 2 of each column; rows 0 and 1 hold an icon only when an
			// end type's final positions point there.
			for (int j = 2; j < spin_icons.GetLength(1); j++) {
				spin_icons[i, j] = WeightedObjectHelper.get_random_weighted_entry<JackpotSlotMachineIcon>(this.m_icons);
			}
		}
		// With null final icons the grid keeps only random icons.
		if (final_icons != null) {
			for (int k = 0; k < 3; k++) {
				// Uses the first icon component of the wanted type; if none matches, null is
				// placed in that cell.
				JackpotSlotMachineIcon jackpotSlotMachineIcon = this.m_icons.FirstOrDefault((JackpotSlotMachineIcon x) => x.IconType == final_icons[k]);
				spin_icons[end_type_data.FinalIconColumns[k], end_type_data.FinalIconRows[k]] = jackpotSlotMachineIcon;
			}
		}
		return spin_icons;
	}

	/// <summary>
	/// On entering the slot machine the plow is disabled, and the machine is paused once the plow
	/// reports it has fully retracted.
	/// </summary>
	private void on_main_screen_to_slot_machine_listener()
	{
		MachineProxy.CurrentMachine.Plow.disable();
		this.m_moved_into_slot_machine = true;
		Plow.on_plow_fully_retracted_event += this.on_plow_fully_retracted_listener;
	}

	private void on_slot_machine_to_main_screen_listener()
	{
		MachineProxy.CurrentMachine.Plow.enable();
		this.m_moved_into_slot_machine = false;
		if (this.m_called_machine_pause) {
			MachineProxy.CurrentMachine.pause(false, false, "JackpotSlotMachine");
			this.m_called_machine_pause = false;
		}
	}

	/// <summary>
	/// One-shot handler: it unsubscribes itself, and pauses only if the player is still at the slot
	/// machine, marking the pause so leaving can undo it.
	/// </summary>
	private void on_plow_fully_retracted_listener(Plow plow)
	{
		Plow.on_plow_fully_retracted_event -= this.on_plow_fully_retracted_listener;
		if (this.m_moved_into_slot_machine) {
			MachineProxy.CurrentMachine.pause(true, false, "JackpotSlotMachine");
			this.m_called_machine_pause = true;
		}
	}

	private void on_before_save_listener()
	{
		this.save();
	}

	/// <summary>
	/// Registers this component as the shared singleton instance when Unity wakes it.
	/// </summary>
	private void Awake()
	{
		MonoBehaviourSingleton<JackpotSlotMachine>.Instance = this;
	}
}
