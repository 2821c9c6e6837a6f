using UnityEngine;
using Xunit;

/// <summary>
/// The dialogs that the data holds, from the start with the player's taps: the not-enough-dollars dialog's quick
/// purchase, the welcome back's content buttons and the rate-us prompt on its trigger (the sweepstakes' dialogs are
/// walked in ServerJobTests, beside the server stand-in).
/// </summary>
public class DialogDataTests
{
	private static DialogManager dialogs() { return MonoBehaviourSingleton<DialogManager>.Instance; }


	[Fact]
	public void a_player_short_of_dollars_is_offered_a_dollar_pack_after_the_free_videos() { FreshStart.run(typeof(DialogDataTests), nameof(quick_iap), Play.new_data()); }

	public static object quick_iap(string data)
	{
		Play.start_to_machine(data);
		NotEnoughCurrencyDialogManager not_enough = MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance;
		int dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		// The player asks to finish a daily quest for more dollars than they have, again and again: the first times the
		// dialog offers a free-dollar video, then a dollar pack.
		for (int i = 0; i <= ABVariables.INCENT_VIDEO_ONBOARDING_NOT_ENOUGH_PREMIUM_CURRENCY_OFFER_LIMIT.Value; i++)
		{
			if (i > 0)
			{
				UICamera.Click(Play.child(dialogs().get_dialog("NotEnoughCurrency").gameObject, "CloseButton"));
				Play.frames(30);
			}
			finish_quest_short_of_dollars();
		}
		Assert.Equal(NotEnoughCurrencyDialogManager.ButtonType.QuickIAP, not_enough.ActiveButton);
		// The pack that covers the quest's cost; the store answers unpaid: nothing is granted.
		GameObject pack = Play.child(dialogs().get_dialog("NotEnoughCurrency").gameObject, "Buy" + not_enough.QuickIAPProduct);
		UICamera.Click(pack);
		Play.frames(2);
		Assert.Equal(StatusMessage.PURCHASED_CANCELLED_TEXT, NamedValueRegistry.Root.get_named_value_data_as_string("StatusText"));
		Assert.Equal(dollars, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(0, IAPManager.Instance.LifetimeIAPsCompleted);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>The player asks to finish a daily quest for more dollars than they have: the not-enough dialog opens.</summary>
	private static void finish_quest_short_of_dollars()
	{
		UICamera.Click(Play.hud_button("DailyQuestButton"));
		Play.frames(2);
		UICamera.Click(GameObject.Find("DailyQuestScreen").transform.Find("FinishNowButton0").gameObject);
		Play.frames(2);
		Assert.True(MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.IsDialogOpen);
	}

	[Fact]
	public void a_player_short_of_dollars_while_the_starter_pack_is_on_is_offered_the_pack() { FreshStart.run(typeof(DialogDataTests), nameof(special_offer), Play.new_data()); }

	public static object special_offer(string data)
	{
		// A player past the free-dollar videos, whose starter pack comes at once (A/B values of the QA override file).
		System.IO.Directory.CreateDirectory(data);
		System.IO.File.WriteAllText(System.IO.Path.Combine(data, ABVariableFileOverrides.FILE_NAME_DASHBOARD), "{\"OfferPacks.StarterPack01.CoinsDropped\": 0, \"IncentivizedValues.Onboarding.NotEnoughPremiumCurrencyOfferLimit\": 0}");
		Play.start_to_machine(data);
		Play.until(() => dialogs().is_dialog_open("StarterPack"), 15f, "the starter pack's dialog");
		Play.close_pack_dialog();
		// Short of dollars, the dialog offers the pack; its tap opens the pack's dialog.
		finish_quest_short_of_dollars();
		Assert.Equal(NotEnoughCurrencyDialogManager.ButtonType.SpecialOffer, MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.ActiveButton);
		UICamera.Click(Play.child(dialogs().get_dialog("NotEnoughCurrency").gameObject, "ButtonSpecialOffer"));
		Play.frames(2);
		Assert.True(dialogs().is_dialog_open("StarterPack"));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_returning_player_with_the_wheel_is_welcomed_back_with_a_wheel_video_that_pays_a_spin()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(DialogDataTests), nameof(unlock_the_wheel), data);
		FreshStart.run(typeof(DialogDataTests), nameof(welcome_back_wheel_video), data);
	}

	public static object unlock_the_wheel(string data)
	{
		Play.start_to_machine(data);
		Play.reach_level(ABVariables.SPIN_WHEEL_UNLOCK_LEVEL.Value);
		Play.close_tutorials();
		Engine.Pause(true);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	public static object welcome_back_wheel_video(string data)
	{
		Play.start(data);
		Play.until(() => DialogWelcomeBack.IsDisplayed, 30f, "welcome back shown");
		Assert.Equal(DialogWelcomeBack.ActiveItem.FortuneWheelVideo, DialogWelcomeBack.ActiveContentItem);
		Play.until_initialized(30f);
		Play.until(() => !DialogWelcomeBack.DisableBackButton, 10f, "welcome back loaded");
		int spins = Play.amount(PlayerResourceType.SpinWheelSpins);
		// The content's button plays the wheel's video to its end: a spin is paid and the dialog closes.
		UICamera.Click(Play.child(GameObject.Find("DialogWelcomeBack"), "ButtonSpinWheelVideo"));
		Play.until(() => !DialogWelcomeBack.IsDisplayed, 5f, "welcome back closed");
		Assert.Equal(spins + 1, Play.amount(PlayerResourceType.SpinWheelSpins));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_rate_us_prompt_comes_when_the_regen_limit_reward_has_shown_and_stops_once_rated() { FreshStart.run(typeof(DialogDataTests), nameof(rate_us), Play.new_data()); }

	/// <summary>
	/// The player reaches the level before the next regen-limit reward of the machine's level bonuses and taps away
	/// what that brings, then takes the level of the reward and lets its popup run out.
	/// </summary>
	private static void regen_limit_reward()
	{
		System.Collections.Generic.IList<LevelBonus> bonuses = MachineProxy.CurrentMachine.OrderedLevelUpBonuses;
		Assert.Contains(bonuses, b => b.RewardType == LevelBonus.LevelBonusType.RegenLimitIncrease);
		int level = MonoBehaviourSingleton<Progression>.Instance.CurrentLevel + 1;
		while (bonuses[(level - 2) % bonuses.Count].RewardType != LevelBonus.LevelBonusType.RegenLimitIncrease) level++;
		Play.reach_level(level - 1);
		Play.close_tutorials();
		while (dialogs().NumDialogs > 0)
		{
			UICamera.Click(Play.child(dialogs().get_dialog(dialogs().NumDialogs - 1).gameObject, "CloseButton"));
			Play.close_tutorials();
		}
		int limit_bonus = MonoBehaviourSingleton<LevelBonusManager>.Instance.RegenLimitBonus;
		Play.reach_level(level);
		Assert.Equal(limit_bonus + 1, MonoBehaviourSingleton<LevelBonusManager>.Instance.RegenLimitBonus);
		Assert.True(MonoBehaviourSingleton<PopupManager>.Instance.IsPopupShowing);
		Play.until(() => !MonoBehaviourSingleton<PopupManager>.Instance.IsPopupShowing, 10f, "the regen limit popup ends");
		Play.frames(2);
	}

	public static object rate_us(string data)
	{
		Play.start_to_machine(data);
		// "Later" closes the prompt, and the next reward asks again; "Rate" opens the store page, and the next asks nothing.
		regen_limit_reward();
		Assert.True(dialogs().is_dialog_open("RateUs"));
		UICamera.Click(Play.child(dialogs().get_dialog("RateUs").gameObject, "LaterButton"));
		Play.frames(2);
		Assert.False(dialogs().is_dialog_open("RateUs"));
		regen_limit_reward();
		UICamera.Click(Play.child(dialogs().get_dialog("RateUs").gameObject, "RateButton"));
		Play.frames(2);
		Assert.False(dialogs().is_dialog_open("RateUs"));
		regen_limit_reward();
		Assert.False(dialogs().is_dialog_open("RateUs"));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
