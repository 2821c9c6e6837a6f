/*
 * Runs the reward-hunt dialog for a seasonal mini game, where the player uncovers one prize at a
 * time and then either claims everything revealed or pays, or watches a video, to uncover another.
 * setup_game_state must run first: it replaces the named values the dialog's UI binds to, seeds
 * them from the SeasonalContentRewardHunt, registers the string-keyed click callbacks and
 * subscribes once to video events. A reveal click locks the revealers until the reveal animation
 * finishes, which brings up the claim/play-on choice. Play-on unlocks them again, while claiming
 * plays the reward fly-offs, grants each reward and closes the mini game after a half-second wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogSeasonalContentRewardHunt : MonoBehaviour, ICallbackProvider
{
	[SerializeField] private ResourceID m_video_failed_dialog;

	[SerializeField] private ResourceID m_flyoff_primary_currency_reward;
	[SerializeField] private ResourceID m_flyoff_premium_currency_reward;
	[SerializeField] private WidgetPlayerResource m_widget_primary_currency_new_hud;
	[SerializeField] private WidgetPlayerResource m_widget_premium_currency_new_hud;

	[SerializeField] private Transform[] m_reward_start_positions;
	[SerializeField] private UITweener[] m_reset_tweens_after_play_on; 

	private NamedValueBool m_is_my_theme_active;
	private NamedValueBool m_revealers_unlocked;
	private NamedValueBool m_show_claim_play_on;
	private NamedValueBool m_prizes_remaining;
	private NamedValueInt m_screen_theme;
	private NamedValueBool m_video_available;
	private List<NamedValueBool> m_revealer_displayed;

	/// <summary>
	/// Created once and yielded again on each claim sequence, giving the half-second pause between
	/// the fly-offs and closing the mini game.
	/// </summary>
	private readonly YieldInstruction CLOSE_GAME_REWARD_DELAY = new WaitForSeconds(0.5f);

	private SeasonalContentRewardHunt m_seasonal_content_reward_hunt;

	/// <summary>
	/// The incentive events are static, so this flag keeps repeated setup_game_state calls from
	/// adding the same handlers more than once.
	/// </summary>
	private bool m_subscribed_to_events = false;

	public bool IsPlayOnVideoAvailable
	{
		// True only when the seasonal play-on video is enabled, a video is cached and the play-on
		// placement is available.
		get 
		{
			return SeasonalContentManager.Instance.IsSeasonalMiniGamePlayOnIvdeoEnabled &&
				MonoBehaviourSingleton<IncentiveManager>.Instance.IsCachedVideoAvailable &&
				MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.SeasonalMiniGamePlayOn);
		}
	}

	public void setup_game_state(SeasonalContentRewardHunt seasonal_content)
	{
		m_seasonal_content_reward_hunt = seasonal_content;

		// Must run before the set_value calls below, because it replaces every named-value field
		// with a fresh registry entry.
		register_named_values(seasonal_content);

		m_screen_theme.set_value((int)seasonal_content.ThemeType);
		m_is_my_theme_active.set_value(seasonal_content.IsMyThemeActive);
		m_show_claim_play_on.set_value(seasonal_content.IsAwaitingClaim);
		m_prizes_remaining.set_value(seasonal_content.ArePrizesRemaining);
		// Revealers start locked while a claim is pending, so a reopened dialog resumes at the
		// claim/play-on choice rather than allowing another reveal.
		m_revealers_unlocked.set_value(!seasonal_content.IsAwaitingClaim);

		register_callbacks();

		// Relies on register_named_values having created exactly MiniGameRewardCount entries in
		// m_revealer_displayed.
		for (int i = 0; i < m_seasonal_content_reward_hunt.MiniGameRewardCount; i++)
		{
			m_revealer_displayed[i].set_value(!m_seasonal_content_reward_hunt.get_reward_displayed(i)); // NOT displayed
		}

		m_video_available.set_value(IsPlayOnVideoAvailable);

		if (!m_subscribed_to_events)
		{
			m_subscribed_to_events = true;
			IncentiveRewardSeasonalMiniGamePlayOn.on_video_complete_event += on_video_complete_listener;
			IncentiveRewardSeasonalMiniGamePlayOn.on_video_failed_event += on_video_failed_listener;
			IncentiveManager.on_video_available_updated_event += on_video_available_updated_listener;
			IncentiveManager.on_video_complete_event += on_any_video_complete_listener;
		}
	}

	public void register_callbacks(bool for_validation = false)
	{
		DefaultCallbackRegistry.Instance.register_callback("DialogSeasonalContentRewardHunt.OnRevealRewardClicked", on_reveal_reward_clicked);
		DefaultCallbackRegistry.Instance.register_callback("DialogSeasonalContentRewardHunt.OnRevealRewardFinished", on_reveal_reward_finished);
		DefaultCallbackRegistry.Instance.register_callback("DialogSeasonalContentRewardHunt.OnReplayBuyClicked", on_replay_buy_clicked_listener);
		DefaultCallbackRegistry.Instance.register_callback("DialogSeasonalContentRewardHunt.OnClaimClicked", on_claim_clicked_listener);
		DefaultCallbackRegistry.Instance.register_callback("DialogSeasonalContentRewardHunt.OnVideoClicked", on_video_clicked_listener);
	}

	public void register_named_values(SeasonalContentRewardHunt seasonal_content)
	{
		m_screen_theme = NamedValueRegistry.Root.set_int("DialogSeasonalContentRewardHunt.ScreenTheme", 0);
		m_is_my_theme_active = NamedValueRegistry.Root.set_bool("DialogSeasonalContentRewardHunt.IsMyThemeActive", false);
		m_show_claim_play_on = NamedValueRegistry.Root.set_bool("DialogSeasonalContentRewardHunt.ShowClaimPlayOn", false);
		m_prizes_remaining = NamedValueRegistry.Root.set_bool("DialogSeasonalContentRewardHunt.PrizesRemaining", false);
		m_revealers_unlocked = NamedValueRegistry.Root.set_bool("DialogSeasonalContentRewardHunt.RevealersUnlocked", false);
		m_video_available = NamedValueRegistry.Root.set_bool("DialogSeasonalContentRewardHunt.IsVideoAvailable", false);
		// Builds one RevealerDisplayed value per reward slot; for example a count of 3 registers
		// Item0, Item1 and Item2.
		m_revealer_displayed = new List<NamedValueBool>(seasonal_content.MiniGameRewardCount);
		for (int i = 0; i < seasonal_content.MiniGameRewardCount; i++)
		{
			m_revealer_displayed.Add(NamedValueRegistry.Root.set_bool("DialogSeasonalContentRewardHunt.Item" + i + ".RevealerDisplayed", false));
		}
	}

	private void on_any_video_complete_listener(IncentVideoPlacement placement, IncentiveRewardType reward)
	{
		m_video_available.set_value(IsPlayOnVideoAvailable);
	}

	private void on_video_available_updated_listener()
	{
		m_video_available.set_value(IsPlayOnVideoAvailable);
	}

	public void play_claim_rewards_sequence()
	{
		StartCoroutine(rewards_flyoff_coroutine());
	}

	/// <summary>
	/// Only coin, premium currency and seasonal point rewards are granted here; a null or other
	/// reward in a slot is skipped. For example, seasonal point rewards of 50 and 30 in two slots
	/// pass 80 to close_reward_minigame.
	/// </summary>
	private IEnumerator rewards_flyoff_coroutine()
	{
		int total_seasonal_points = 0;

		for (int i = 0; i < m_seasonal_content_reward_hunt.MiniGameRewardCount; i++)
		{
			RewardBase reward = m_seasonal_content_reward_hunt.get_revealed_reward(i);
			if (reward != null)
			{
				int reward_amount = reward.get_reward_amount(0);
				// Slot i's fly-off starts at m_reward_start_positions[i], so that array needs at
				// least MiniGameRewardCount entries.
				Transform from = m_reward_start_positions[i];

				if (reward is RewardCoin)
				{
					MonoBehaviourSingleton<FlyoffManager>.Instance.show_resource_flyoffs(m_flyoff_primary_currency_reward, reward_amount, m_widget_primary_currency_new_hud, 0.0f, from, true, false);
					reward.give_reward();
				}
				else if (reward is RewardDozerDollar)
				{
					MonoBehaviourSingleton<FlyoffManager>.Instance.show_resource_flyoffs(m_flyoff_premium_currency_reward, reward_amount, m_widget_premium_currency_new_hud, 0.0f, from, true, true);
					reward.give_reward();
				}
				else if (reward is RewardSeasonalPoints)
				{
					MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_seasonal_points_flyoff(reward_amount, from.position);
					reward.give_reward();
					total_seasonal_points += reward.get_reward_amount(0);
				}
			}
		}

		yield return CLOSE_GAME_REWARD_DELAY;
		m_seasonal_content_reward_hunt.close_reward_minigame(total_seasonal_points);
	}

	private void on_reveal_reward_clicked(int index, GameObject revealer)
	{
		// Taking the unlock flag here means only the first click counts; further reveal clicks are
		// ignored until play_on unlocks again.
		if (m_revealers_unlocked.get_value())
		{
			m_revealers_unlocked.set_value(false);
			m_seasonal_content_reward_hunt.set_reward_displayed(index, true);
		}
	}

	private void on_reveal_reward_finished(int index, GameObject revealer)
	{
		m_revealer_displayed[index].set_value(false);

		// Only the first finished reveal after an unlock switches to the claim/play-on state and
		// records IsAwaitingClaim on the seasonal content.
		if (!m_show_claim_play_on.get_value())
		{
			m_show_claim_play_on.set_value(true);
			m_seasonal_content_reward_hunt.IsAwaitingClaim = true;
			m_prizes_remaining.set_value(m_seasonal_content_reward_hunt.ArePrizesRemaining);
		}
	}

	/// <summary>
	/// Shared by paid and video play-on: unlocks revealers, hides the choice, clears the pending
	/// claim and rewinds the listed tweens so the UI can animate in again.
	/// </summary>
	private void play_on()
	{
		m_revealers_unlocked.set_value(true);
		m_show_claim_play_on.set_value(false);
		m_seasonal_content_reward_hunt.IsAwaitingClaim = false;

		for (int i = 0; i < m_reset_tweens_after_play_on.Length; i++)
		{
			m_reset_tweens_after_play_on[i].ResetToBeginning();
		}
	}

	private void on_replay_buy_clicked_listener(int index, GameObject obj)
	{
		// A purchase is attempted only while revealers are locked, and play-on happens only if
		// attempt_play_on_purchase reports success.
		if(!(bool)m_revealers_unlocked
			&& m_seasonal_content_reward_hunt.attempt_play_on_purchase())
		{
			play_on();
		}
	}

	private void on_claim_clicked_listener(int index, GameObject obj)
	{
		if(!m_revealers_unlocked.get_value())
		{
			m_show_claim_play_on.set_value(false);
			play_claim_rewards_sequence();
		}
	}

	private void on_video_clicked_listener(int index, GameObject obj)
	{
		// The callback's index argument is cast to the video placement passed to
		// show_incentivized.
		if(!(bool)m_revealers_unlocked)
		{
			if (!NetworkStateManager.isConnected)
			{
				StatusMessage.show_message("Internet Connection Required", 3f, false, false);
				return;
			}

			MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized((IncentVideoPlacement)index, IncentiveRewardType.SeasonalMiniGamePlayOn);
		}
	}

	private void on_video_complete_listener()
	{
		play_on();
	}

	private void on_video_failed_listener()
	{
		// No failure dialog is opened while DialogWelcomeBack is displayed.
		if (DialogWelcomeBack.IsDisplayed)
		{
			return;
		}

		if (m_video_failed_dialog != null)
		{
			MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_video_failed_dialog, null);
		}
	}
}
