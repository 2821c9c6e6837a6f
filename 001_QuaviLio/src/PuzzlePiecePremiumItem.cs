/*
 * Premium item that spawns a reward puzzle piece. Its price rises with each purchase up to a cap.
 * The purchase count is loaded in init and written back whenever the save event fires.
 */
using UnityEngine;

public class PuzzlePiecePremiumItem : PremiumItem
{
	public const string IDENTIFIER = "PuzzlePiece";

	private const string BOOSTS_PUZZLE_PURCHASE_COUNTER_SAVE_KEY = "Boosts.PuzzlePurchaseCounter";

	private int m_purchase_counter;

	public override int PremiumCurrencyBaseCost
	{
		get
		{
			// Example: base 10, increment 5 and three earlier purchases give 10 + 3*5 = 25. If the
			// cap is 20, the getter returns 20 instead.
			int cost_with_increment = ABVariables.PREMIUM_CURRENCY_COST_PUZZLE_PIECE_BASE.Value + (m_purchase_counter * ABVariables.PREMIUM_CURRENCY_COST_PUZZLE_PIECE_INCREMENT.Value);
			if(cost_with_increment > ABVariables.PREMIUM_CURRENCY_COST_PUZZLE_PIECE_CAP.Value)
			{
				cost_with_increment = ABVariables.PREMIUM_CURRENCY_COST_PUZZLE_PIECE_CAP.Value;
			}
			return cost_with_increment;
		}
	}

	public override void init()
	{
		base.init();
		// Loading before update_cost makes the first price reflect the saved purchases rather than
		// zero.
		load();
		Main.on_before_save_event += on_before_save_listener;
		update_cost();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Main.on_before_save_event -= on_before_save_listener;
	}

	public override void purchase_completed()
	{
		// Apart from load, nothing in this class lowers the counter, so once the price reaches the
		// cap it stays there.
		m_purchase_counter++;
		update_cost();
	}

	public override void apply_effects()
	{
		MonoBehaviourSingleton<PuzzleManager>.Instance.spawn_next_puzzle_item(PuzzleManager.PuzzleSpawnType.Reward);
		ActivationsLifetime++;
	}

	private void load()
	{
		m_purchase_counter = SaveSystemHelper.get_int(BOOSTS_PUZZLE_PURCHASE_COUNTER_SAVE_KEY, 0);
	}

	private void save()
	{
		SaveSystemHelper.set_int(BOOSTS_PUZZLE_PURCHASE_COUNTER_SAVE_KEY, m_purchase_counter);
	}

	private void on_before_save_listener()
	{
		save();
	}
}
