using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Coin regeneration: while the game runs, one coin every OnlineRegenRate seconds (frame time);
/// while it is away, one coin (plus the offline regen boost's extra) every OfflineRegenRate seconds,
/// paid when the player comes back. Neither brings the coin balance above RegenLimit; coins the
/// player already holds above it are kept.
/// </summary>
public class RegenManager : MonoBehaviourSingleton<RegenManager>
{
	private const string SAVE_KEY_LAST_REGEN_TIME = "RegenManager.LastRegenTime";
	private const string SAVE_KEY_SECONDS_UNTIL_NEXT_REGEN = "RegenManager.SecondsUntilNextRegen";

	/// <summary>
	/// The fastest regen allowed, whatever the bonuses add up to.
	/// </summary>
	private const int MIN_REGEN_RATE_SECONDS = 1;

	[SerializeField] private int m_base_online_regen_rate_seconds = 30;
	[SerializeField] private int m_base_offline_regen_rate_seconds = 600;
	[SerializeField] private int m_base_regen_limit = 30;

	private float m_seconds_until_next_regen;
	private int m_last_reported_seconds = -1;
	private bool m_is_initialized = false;

	/// <summary>
	/// Until this session's offline coins are paid, the saved time of the last session is kept.
	/// </summary>
	private bool m_offline_regen_handled = false;

	/// <summary>
	/// Raised after offline coins are paid, with the number of coins (0 when there were none).
	/// </summary>
	public static event Action<int> on_offline_regen_event;

	/// <summary>
	/// Raised when the whole seconds until the next online coin change.
	/// </summary>
	public static event Action<int> on_regen_timer_update_event;

	private TimedBoostOfflineRegen OfflineRegenBoost
	{
		get { return BoostManager.get_timed_boost(BoostType.TimedBoostOfflineRegen) as TimedBoostOfflineRegen; }
	}

	/// <summary>
	/// Seconds per coin while playing: the base less the regen-rate bonuses and seasonal rewards.
	/// </summary>
	public int OnlineRegenRate
	{
		get
		{
			int rate = m_base_online_regen_rate_seconds
				- MonoBehaviourSingleton<BonusSystem>.Instance.CoinRegenRateOnlineSeconds.Value
				- SeasonalContentManager.CoinRegenRateOnlineSeconds;
			return Mathf.Max(MIN_REGEN_RATE_SECONDS, rate);
		}
	}

	/// <summary>
	/// Seconds per coin while away: the base less the regen-rate bonuses and seasonal rewards.
	/// </summary>
	public int OfflineRegenRate
	{
		get
		{
			int rate = m_base_offline_regen_rate_seconds
				- MonoBehaviourSingleton<BonusSystem>.Instance.CoinRegenRateOfflineSeconds.Value
				- SeasonalContentManager.CoinRegenRateOfflineSeconds;
			return Mathf.Max(MIN_REGEN_RATE_SECONDS, rate);
		}
	}

	/// <summary>
	/// The balance up to which coins regenerate: the base plus the regen-limit bonuses (none before the
	/// bonus system is set up: the scene's notifications read the limit as they wake), the level
	/// rewards, the seasonal rewards and the offline regen boost.
	/// </summary>
	public int RegenLimit
	{
		get
		{
			CombinedBonusInt bonus_limit = MonoBehaviourSingleton<BonusSystem>.Instance.CoinRegenLimit;
			int limit = m_base_regen_limit
				+ (bonus_limit != null ? bonus_limit.Value : 0)
				+ SeasonalContentManager.CoinRegenLimit;

			LevelBonusManager level_bonus_manager = MonoBehaviourSingleton<LevelBonusManager>.Instance;
			if (level_bonus_manager != null)
			{
				limit += level_bonus_manager.RegenLimitBonus;
			}

			TimedBoostOfflineRegen boost = OfflineRegenBoost;
			if (boost != null)
			{
				limit += boost.ActiveFactorRegenLimitIncrease;
			}
			return limit;
		}
	}

	/// <summary>
	/// Coins still to regenerate before the balance reaches RegenLimit; 0 at or above it.
	/// </summary>
	public int CoinsToMaxRegen
	{
		get { return Mathf.Max(0, RegenLimit - MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency)); }
	}

	/// <summary>
	/// Seconds until the next online coin.
	/// </summary>
	public float SecondsUntilNextRegen
	{
		get { return m_seconds_until_next_regen; }
	}

	private void Awake()
	{
		MonoBehaviourSingleton<RegenManager>.Instance = this;
	}

	/// <summary>
	/// Restores the online countdown and starts tracking the time the game is away. The offline
	/// payment for the time since the last session is made by handle_offline_item_regen when the
	/// player comes back (the machine's welcome path, or a resume).
	/// </summary>
	public void init()
	{
		StopwatchHelper.Start();
		m_seconds_until_next_regen = SaveSystemHelper.get_float(SAVE_KEY_SECONDS_UNTIL_NEXT_REGEN, OnlineRegenRate);
		if (m_seconds_until_next_regen <= 0f || m_seconds_until_next_regen > OnlineRegenRate)
		{
			m_seconds_until_next_regen = OnlineRegenRate;
		}

		// A first start has no earlier session to pay for: its time is kept from now on.
		m_offline_regen_handled = !SaveSystemHelper.has_key(SAVE_KEY_LAST_REGEN_TIME);

		SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		SessionManager.OnApplicationQuitEvent += save_regen_time;
		m_is_initialized = true;
		StopwatchHelper.Stop();
	}

	/// <summary>
	/// Pays the coins regenerated since the game was last running, at the offline rate, up to the
	/// limit, and raises on_offline_regen_event. A first start (no saved time) pays nothing; a clock
	/// set back pays nothing. The time is then marked, so calling it twice pays once.
	/// </summary>
	public void handle_offline_item_regen()
	{
		int regened_coins = 0;
		DateTime now = GCDateTime.UtcNow;
		string saved_time = SaveSystemHelper.get_string(SAVE_KEY_LAST_REGEN_TIME, string.Empty);
		DateTime last_time;
		if (!string.IsNullOrEmpty(saved_time)
			&& DateTime.TryParse(saved_time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out last_time)
			&& now > last_time)
		{
			double seconds_away = (now - last_time).TotalSeconds;
			int steps = (int)Math.Min(int.MaxValue, Math.Floor(seconds_away / OfflineRegenRate));
			long coins = (long)steps * coins_per_offline_step();
			regened_coins = (int)Math.Min(coins, CoinsToMaxRegen);
			if (regened_coins > 0)
			{
				MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, regened_coins, PlayerResourceChangeType.RegenOffline);
			}
		}

		m_offline_regen_handled = true;
		save_regen_time();
		if (on_offline_regen_event != null)
		{
			on_offline_regen_event(regened_coins);
		}
	}

	/// <summary>
	/// When offline regen will have filled the balance to the limit (local time).
	/// </summary>
	public DateTime time_to_max_regen_offline()
	{
		int regened_coins;
		return time_to_max_regen_offline(out regened_coins);
	}

	/// <summary>
	/// When offline regen will have filled the balance to the limit (local time), and how many coins
	/// that is. Now, with 0 coins, when the balance is already at the limit.
	/// </summary>
	public DateTime time_to_max_regen_offline(out int regened_coins)
	{
		regened_coins = CoinsToMaxRegen;
		int per_step = coins_per_offline_step();
		long steps = (regened_coins + per_step - 1) / per_step;
		return GCDateTime.Now.AddSeconds((double)steps * OfflineRegenRate);
	}

	/// <summary>
	/// One coin per offline step, plus the offline regen boost's extra coins while it runs.
	/// </summary>
	private int coins_per_offline_step()
	{
		TimedBoostOfflineRegen boost = OfflineRegenBoost;
		return 1 + (boost == null ? 0 : Mathf.Max(0, boost.ActiveFactorRegenExtraCoinsOffline));
	}

	/// <summary>
	/// Online regen: the countdown runs in frame time; each time it ends a coin is added when the
	/// balance is below the limit, and it starts again at the current online rate.
	/// </summary>
	private void Update()
	{
		if (!m_is_initialized)
		{
			return;
		}

		m_seconds_until_next_regen -= Time.deltaTime;
		while (m_seconds_until_next_regen <= 0f)
		{
			m_seconds_until_next_regen += OnlineRegenRate;
			if (CoinsToMaxRegen > 0)
			{
				MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, 1, PlayerResourceChangeType.RegenOnline);
			}
			save_regen_time();
		}

		int whole_seconds = Mathf.CeilToInt(m_seconds_until_next_regen);
		if (whole_seconds != m_last_reported_seconds)
		{
			m_last_reported_seconds = whole_seconds;
			if (on_regen_timer_update_event != null)
			{
				on_regen_timer_update_event(whole_seconds);
			}
		}
	}

	private void on_application_pause_listener(bool is_paused)
	{
		save_regen_time();
	}

	private void on_application_resume_listener(bool is_new_session)
	{
		handle_offline_item_regen();
	}

	/// <summary>
	/// Marks now as the last time coins were regenerated, with the online countdown.
	/// </summary>
	private void save_regen_time()
	{
		if (!m_offline_regen_handled)
		{
			return;
		}

		SaveSystemHelper.set_string(SAVE_KEY_LAST_REGEN_TIME, GCDateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
		SaveSystemHelper.set_float(SAVE_KEY_SECONDS_UNTIL_NEXT_REGEN, m_seconds_until_next_regen);
	}

	private void OnDestroy()
	{
		SessionManager.OnApplicationPauseEvent -= on_application_pause_listener;
		SessionManager.OnApplicationResumeEvent -= on_application_resume_listener;
		SessionManager.OnApplicationQuitEvent -= save_regen_time;
	}
}
