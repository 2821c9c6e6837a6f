/*
 * Abstract MonoBehaviour base for one themed seasonal event, built around objective tiers, a
 * reward minigame and timed reward drops. `init` finds the reward root paired with the running app
 * type, collects its objective tiers and minigame rewards, and must run before most members are
 * used, because it sets `Tiers` and `m_rewards_to_drop`. Closing the minigame drops queued rewards
 * one by one after a fixed delay. Pending objective rewards go through a dozer-full dialog first
 * when their summed amount reaches a limit, and are then dropped by a coroutine that saves tier
 * state at the end. Static events report spawned rewards, minigame completion and the end of
 * minigame drops.
 */
using Com.Scheduler;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defines the structure for adding seasonal content to the game.
/// </summary>
public abstract class SeasonalContentBase : MonoBehaviour, ICallbackProvider
{
	/// <summary>
	/// Arguments are the theme name, a 1-based "tier.objective" label (tier rewards use "tier.0"),
	/// the reward's singular name and its amount.
	/// </summary>
	public static Action<string, string, string, int> on_objective_reward_spawned_event;
	/// <summary>
	/// Arguments are the theme name, the fixed source "MiniGame" and the total seasonal points
	/// awarded.
	/// </summary>
	public static Action<string, string, int> on_seasonal_minigame_completed_event;

	/// <summary>
	/// Raised once the minigame drop coroutine has given every queued reward.
	/// </summary>
	public static Action on_minigame_rewards_spawn_completed_event = null;

	/// <summary>
	/// The placeholder is filled with `ThemeType`, so each theme keeps its own tutorial-shown flag.
	/// </summary>
	private const string SEASONAL_CONTENT_BUTTON_TUTORIAL_SAVE_KEY = "SeasonalContentBase.{0}.ButtonTutorialShown";

	#region Inspector Display
	[SerializeField]
	private AssetBundleType m_theme_type = AssetBundleType.Invalid;     //This is the Asset Bundle Manifest name.

	[SerializeField]
	private string m_holiday_name;

	[SerializeField]
	private string m_prize_spawn_text;

	[SerializeField]
	private GameObject m_seasonal_prize;

	[SerializeField]
	private GameObject m_screen_seasonal_content_reward_hunt;	//The UI for the reward hunt.


	[SerializeField]
	protected UIAtlas m_event_atlas;

	[SerializeField]
	protected string m_point_sprite_name;

	[SerializeField]
	protected Texture m_seasonal_coin_object_texture;

	[SerializeField]
	protected string m_seasonal_prize_sprite_name;

	[SerializeField]
	protected string m_seasonal_coin_name = "Seasonal";

	[SerializeField]
	protected string m_seasonal_prize_name = "Seasonal";

	[SerializeField]
	protected string m_seasonal_objectives_screen_title = "Seasonal Prizes";

	[SerializeField]
	protected List<MachineNames> m_available_machines = new List<MachineNames>() { MachineNames.RedBrick, MachineNames.Jackpot, MachineNames.Haunted, MachineNames.Pirates };
	
	/// <summary>
	/// Compared against `TotalPendingClaims`, which sums reward amounts rather than counting
	/// claims.
	/// </summary>
	[SerializeField]
	private int m_pending_claim_limit_for_full_dozer = 20;

	/// <summary>
	/// Waited before every drop, the first included.
	/// </summary>
	[SerializeField]
	private float m_delay_in_seconds_between_reward_drops = 0.5f;


	/// <summary>
	/// Parallel lists: entry i of `m_project_types` pairs with entry i of `m_project_reward_bases`,
	/// and the pairs are looked up by the running app type.
	/// </summary>
	[SerializeField, HideInInspector]
	private List<AppType> m_project_types = new List<AppType>();
	[SerializeField, HideInInspector]
	private List<GameObject> m_project_reward_bases = new List<GameObject>();
	/// <summary>
	/// When this key is empty, `EventIdentifier` falls back to the theme name.
	/// </summary>
	[SerializeField]
	private string m_event_identifier_variable_key = "SeasonalContent.Details.StartDate";
	#endregion

	#region Member Variables
	public SeasonalContentObjectiveTier[] Tiers { get; private set; }
	protected GameObject m_seasonal_content_dialog;
	protected GameObject m_dozer_full_dialog;
	/// <summary>
	/// Cleared each time the minigame opens and walked by the minigame drop coroutine after it
	/// closes.
	/// </summary>
	protected List<RewardBase> m_rewards_to_drop;
	private SeasonalContentMiniGameRewards m_mini_game_rewards;
	/// <summary>
	/// True only while `drop_objective_rewards_coroutine` is running.
	/// </summary>
	public bool RewardsAreSpawning {get; private set;}
	private UIOverrideSettings m_override_settings;
	#endregion

	#region Accessors
	public string SeasonalObjectiveScreenTitle
	{
		get
		{
			return m_seasonal_objectives_screen_title;
		}
	}

	public string SeasonalContentButtonTutorialSaveKey
	{
		get
		{
			return string.Format(SEASONAL_CONTENT_BUTTON_TUTORIAL_SAVE_KEY, ThemeType);
		}
	}

	public GameObject SeasonalContentDialog
	{
		get
		{
			return m_seasonal_content_dialog;
		}
	}

	public int MiniGameRewardCount
	{
		get
		{
			return m_mini_game_rewards.ActiveEventRewards.Length;
		}
	}

	public string HolidayName
	{
		get
		{
			return m_holiday_name;
		}
	}

	public string PrizeSpawnText
	{
		get
		{
			return m_prize_spawn_text;
		}
	}

	public AssetBundleType ThemeType
	{
		get
		{
			return m_theme_type;
		}
	}

	public GameObject SeasonalPrize
	{
		get
		{
			return m_seasonal_prize;
		}
	}

	public UIAtlas Atlas
	{
		get
		{
			return m_event_atlas;
		}
	}

	public string PointSpriteName
	{
		get
		{
			return m_point_sprite_name;
		}
	}

	public string PrizeSpriteName
	{
		get
		{
			return m_seasonal_prize_sprite_name;
		}
	}

	public string SeasonalCoinName
	{
		get
		{
			return m_seasonal_coin_name;
		}
	}

	public Texture SeasonalCoinObjectTexture
	{
		get
		{
			return m_seasonal_coin_object_texture;
		}
	}

	public string SeasonalPrizeName
	{
		get
		{
			return m_seasonal_prize_name;
		}
	}

	public bool IsMyThemeActive
	{
		get
		{
			return this.ThemeType == SeasonalContentManager.Instance.ActiveAssetBundle;
		}
	}

	/// <summary>
	/// When another theme's asset bundle is active, the finished-event reward set is used instead
	/// of the active one.
	/// </summary>
	protected RewardBase[] CurrentMiniGameRewards
	{
		get
		{
			return this.IsMyThemeActive
				? m_mini_game_rewards.ActiveEventRewards
				: m_mini_game_rewards.FinishedEventRewards;
		}
	}

	/// <summary>
	/// Adds the index-0 amount of every pending tier reward and objective reward. For example, a
	/// pending tier worth 5 with objectives pending at 3 and 4 gives 12.
	/// </summary>
	public int TotalPendingClaims
	{
		get
		{
			int sum = 0;

			for (int i = 0; i < this.Tiers.Length; i++)
			{
				SeasonalContentObjectiveTier tier = this.Tiers[i];

				if (tier.ClaimPending)
				{
					sum += tier.TierReward.get_reward_amount(0);
				}

				for (int j = 0; j < tier.Objectives.Length; ++j)
				{
					if (tier.Objectives[j].ClaimPending)
					{
						sum += tier.Objectives[j].Reward.get_reward_amount(0);
					}
				}
			}

			return sum;
		}
	}

	/// <summary>
	/// Returns on the first tier or objective that is claimable and not yet pending; pending ones
	/// are already queued to drop, so they are not counted.
	/// </summary>
	public bool HasClaimableReward
	{
		get
		{
			for (int i = 0; i < this.Tiers.Length; i++)
			{
				SeasonalContentObjectiveTier tier = this.Tiers[i];

				if (tier.IsClaimable && !tier.ClaimPending)
				{
					return true;
				}

				for (int j = 0; j < tier.Objectives.Length; ++j)
				{
					SeasonalContentObjective objective = tier.Objectives[j];

					if (objective.IsClaimable && !objective.ClaimPending)
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// With the default limit of 20, a pending total of exactly 20 already counts as full.
	/// </summary>
	public bool IsMaxClaimLimitReached
	{
		get
		{
			return this.TotalPendingClaims >= m_pending_claim_limit_for_full_dozer;
		}
	}

	public UIOverrideSettings UIOverrideSettings
	{
		get
		{
			return m_override_settings;
		}
	}

	/// <summary>
	/// The value stored under the key is read with the theme name as its default, and `init` passes
	/// the result to every tier.
	/// </summary>
	public virtual string EventIdentifier
	{
		get
		{
			if (string.IsNullOrEmpty(this.m_event_identifier_variable_key))
			{
				return this.ThemeType.ToString();
			}

			return ABVariables.get_string(this.m_event_identifier_variable_key, this.ThemeType.ToString());
		}
	}
	#endregion Accessors

	#region Virtual Functions
	/// <summary>
	/// Tiers are gathered from all children of the matched reward base, and each is initialised
	/// with `EventIdentifier`. In play mode `register_named_values` does nothing, so the dialog
	/// field stays unset until `open_reward_minigame` runs.
	/// </summary>
	public virtual void init()
	{
		int index = m_project_types.IndexOf(Platforms.AppType);
		GameObject reward_base = m_project_reward_bases[index];

		if (reward_base != null)
		{
			this.m_rewards_to_drop = new List<RewardBase>();
			this.Tiers = reward_base.GetComponentsInChildren<SeasonalContentObjectiveTier>();

			for (int i = 0; i < this.Tiers.Length; i++)
			{
				this.Tiers[i].init(this.EventIdentifier);
			}
		}

		m_mini_game_rewards = reward_base.GetComponent<SeasonalContentMiniGameRewards>();

		register_named_values();

		m_override_settings = GetComponent<UIOverrideSettings>();
	}

	public void register_callbacks(bool for_validation = false)
	{
		if (for_validation)
		{
			// Uses the same callback name that `drop_objective_rewards` registers for the
			// dozer-full purchase button.
			DefaultCallbackRegistry.Instance.register_callback("DozerFull.OnPurchaseCoinWall", this.on_purchase_coin_wall_clicked_reciever);	
		}
	}

	public virtual void register_named_values()
	{
		if (!Application.isPlaying)       //We need to init everything when the game is in run mode.  This is located in init.  Otherwise we can get away with less work to prevent performance issues in the editor.
		{
			int index = m_project_types.IndexOf(Platforms.AppType);					
			GameObject reward_base = m_project_reward_bases[index];
			this.m_mini_game_rewards = reward_base.GetComponent<SeasonalContentMiniGameRewards>();
			this.m_seasonal_content_dialog = this.m_screen_seasonal_content_reward_hunt;
		}
	}

	public virtual GameObject open_reward_minigame()
	{
		// Popups stay disabled until `close_reward_minigame` re-enables them.
		PopupManager.Instance.disable_popups();
		// Clearing keeps rewards from an earlier run from being dropped again.
		m_rewards_to_drop.Clear();
		this.m_seasonal_content_dialog = DialogManager.Instance.open_from_prefab(
			m_screen_seasonal_content_reward_hunt,
			new Dictionary<DialogParamType, object>
			{
				{ DialogParamType.Title, this.HolidayName }
			});	 
		// Hook for subclasses, called once the dialog instance exists.
		on_after_reward_minigame_opened();

		return this.m_seasonal_content_dialog;
	}

	public virtual GameObject open_objectives_screen()
	{
		// Opening the objectives screen marks this theme's button tutorial as seen.
		SaveSystemHelper.save_bool(this.SeasonalContentButtonTutorialSaveKey, true);
		return DialogManager.Instance.open_from_id(SeasonalContentManager.Instance.ObjectivesScreenResourceID);
	}

	protected virtual void on_after_reward_minigame_opened() { }

	public virtual void close_reward_minigame(int total_seasonal_points_awarded)
	{
		DialogManager.Instance.close(m_seasonal_content_dialog);
		PopupManager.Instance.enable_popups(false);
		// Rewards drop after the dialog is closed, but the completion event below fires right
		// away, before any reward is given.
		StartCoroutine(drop_minigame_rewards_coroutine());

		if (on_seasonal_minigame_completed_event != null)
		{
			on_seasonal_minigame_completed_event(m_theme_type.ToString(), "MiniGame", total_seasonal_points_awarded);
		}
	}

	private IEnumerator drop_minigame_rewards_coroutine()
	{
		// One wait object is reused for every reward. For example, three rewards with a 0.5 s
		// delay finish about 1.5 s after the coroutine starts.
		YieldInstruction yield_instruction = new WaitForSeconds(m_delay_in_seconds_between_reward_drops);

		foreach (RewardBase reward in m_rewards_to_drop)
		{
			yield return yield_instruction;
			reward.give_reward(0);
		}

		if (SeasonalContentBase.on_minigame_rewards_spawn_completed_event != null)
		{
			on_minigame_rewards_spawn_completed_event();
		}
	}

	public void drop_objective_rewards()
	{
		// Returns early when nothing is pending.
		if (this.TotalPendingClaims <= 0)
		{
			return;
		}

		// At or above the limit, the drop waits until the dozer-full dialog hides. The purchase
		// callback is registered for the dialog's button and removed again when the dialog hides.
		if (this.TotalPendingClaims >= m_pending_claim_limit_for_full_dozer)
		{
			DefaultCallbackRegistry.Instance.register_callback("DozerFull.OnPurchaseCoinWall", this.on_purchase_coin_wall_clicked_reciever);

			this.m_dozer_full_dialog = DialogManager.Instance.open_from_id(SeasonalContentManager.Instance.PopUpDozerFullResourceID);
			this.m_dozer_full_dialog.GetComponent<DialogBase>().on_hidden_event += this.on_dozer_full_closed_reciever;
		}
		else
		{
			StartCoroutine(this.drop_objective_rewards_coroutine());
		}		
	}

	private void on_purchase_coin_wall_clicked_reciever(int index, GameObject button)
	{
		// On purchase, walls are raised through a delayed call and the dialog is closed, and
		// closing it triggers the drop. Without enough premium currency, the not-enough-currency
		// dialog opens and the dozer-full dialog stays up.
		int coin_wall_cost = ABVariables.PREMIUM_CURRENCY_COST_COIN_WALL.Value;
		// We move coins into the prize box.  Coins not picked up, can end up stuck in the wall, if you hide coin walls in the same frame that you spawn coins.
		// This 1 second gap prevents that from happening.
		PlayerResourceManager resource_manager = PlayerResourceManager.Instance;

		if (resource_manager.has_amount(PlayerResourceType.PremiumCurrency, coin_wall_cost))
		{
			resource_manager.remove_amount(PlayerResourceType.PremiumCurrency, coin_wall_cost, PlayerResourceChangeType.ActivateBonusItem, null, "CoinWallSeasonalContent");
			GameHelper.wait_to_call(this, MachineProxy.CurrentMachine.raise_walls);
			DialogManager.Instance.close(m_dozer_full_dialog);
		}
		else
		{
			NotEnoughCurrencyDialogManager.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "CoinWallSeasonalContent", coin_wall_cost);
		}
	}

	private void on_dozer_full_closed_reciever(DialogBase dialog)
	{
		// Unsubscribing makes each dialog trigger only one drop.
		dialog.on_hidden_event -= this.on_dozer_full_closed_reciever;
		DefaultCallbackRegistry.Instance.unregister_callback("DozerFull.OnPurchaseCoinWall");
		StartCoroutine(this.drop_objective_rewards_coroutine());
	}

	/// <summary>
	/// Within each tier the objectives drop first and the tier reward last. Rewards already given
	/// are skipped, and state is saved only after the whole pass.
	/// </summary>
	private IEnumerator drop_objective_rewards_coroutine()
	{
		this.RewardsAreSpawning = true;
		YieldInstruction yield_instruction = new WaitForSeconds(m_delay_in_seconds_between_reward_drops);

		for (int i = 0; i < this.Tiers.Length; i++)
		{
			SeasonalContentObjectiveTier tier = this.Tiers[i];

			for (int j = 0; j < tier.Objectives.Length; ++j)
			{
				SeasonalContentObjective objective = tier.Objectives[j];
				if (objective.ClaimPending && !objective.HasBeenRewarded)
				{
					yield return yield_instruction;
					objective.spawn_reward();

					if (SeasonalContentBase.on_objective_reward_spawned_event != null)
					{
						// For example, tier index 0 with objective index 2 gives the label "1.3".
						SeasonalContentBase.on_objective_reward_spawned_event(this.ThemeType.ToString(),
																			  string.Format("{0}.{1}", i + 1, j + 1),
																			  objective.Reward.NameSingular,
																			  objective.Reward.get_reward_amount(0));
					}
				}
			}

			if (tier.ClaimPending && !tier.HasBeenRewarded)
			{
				yield return yield_instruction;
				tier.spawn_reward();

				if (SeasonalContentBase.on_objective_reward_spawned_event != null)
				{
					// A tier reward is labelled "tier.0", so the second tier gives "2.0".
					SeasonalContentBase.on_objective_reward_spawned_event(this.ThemeType.ToString(),
																		  string.Format("{0}.0", i + 1),
																		  tier.TierReward.NameSingular,
																		  tier.TierReward.get_reward_amount(0));
				}
			}
		}

		this.save_game_state();
		this.RewardsAreSpawning = false;
	}

	public virtual void load_game_state()
	{
	}

	public virtual void save_game_state()
	{
		for (int i = 0; i < this.Tiers.Length; i++)
		{
			this.Tiers[i].save();
		}
	}

	public bool is_valid_for_machine(MachineNames machine)
	{
		// A null or empty list makes every machine valid.
		return this.m_available_machines.is_null_or_empty() || m_available_machines.Contains(machine);
	}

	public bool is_valid_for_machine(string machine)
	{
		MachineNames machine_enum;

		try
		{
			// `Enum.Parse` is case-sensitive and throws on unknown names, which returns false
			// here. Numeric strings still parse.
			machine_enum = (MachineNames)Enum.Parse(typeof(MachineNames), machine);
		}
		catch (Exception)
		{
			return false;
		}

		return is_valid_for_machine(machine_enum);
	}
	#endregion Virtual Functions
}
