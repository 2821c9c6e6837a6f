/*
 * Base for powers bought with dozer dollars. activate checks can_activate, then purchase spends
 * the cost from the dozer dollar balance, and only then does apply_effects run the subclass's
 * effect. The price lives in a bindable property seeded from the serialized field in Awake, and
 * other code may overwrite it later.
 */
using UnityEngine;
using EZData;

public abstract class PremiumPower : MonoBehaviour
{
	[SerializeField] protected int m_dozer_dollar_cost = 1;

	private readonly Property<int> _privateDozerDollarCostProperty = new Property<int>();
	public Property<int> DozerDollarCostProperty { get { return _privateDozerDollarCostProperty; } }
	public int DozerDollarCost
	{
		get { return DozerDollarCostProperty.GetValue();}
		set { DozerDollarCostProperty.SetValue(value);}
	}

	#region Unity Methods
	protected virtual void Awake()
	{
		DozerDollarCost = m_dozer_dollar_cost;
	}
	#endregion //Unity Methods

	#region Public/Private Functions
	public virtual bool can_activate()
	{
		return can_afford();
	}

	public virtual bool can_afford()
	{
		// A cost of zero or less is always affordable. Otherwise the balance must be at least the
		// cost, so a cost of 4 with a balance of 4 passes and with a balance of 3 fails.
		return (DozerDollarCost <= 0) || !(DozerDollarCost > Singleton<DozerDollarManager>.Instance.Balance);
	}

	/// <summary>
	/// Returns true without spending when the cost is zero or less. Otherwise it spends the whole
	/// cost, tagged with the SpawnPuzzlePiece spend type and this object's name, or returns false
	/// when the balance is short.
	/// </summary>
	protected virtual bool purchase()
	{
		if (DozerDollarCost <= 0)
		{
			return true;
		}

		if (DozerDollarCost <= Singleton<DozerDollarManager>.Instance.Balance)
		{
			Singleton<DozerDollarManager>.Instance.spend_dozer_dollars(
				DozerDollarCost,
				DozerDollarManager.SpendType.SpawnPuzzlePiece,
				gameObject.name);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false and spends nothing when can_activate refuses. apply_effects runs only after a
	/// successful purchase.
	/// </summary>
	public bool activate()
	{
		if (!can_activate())
		{
			return false;
		}
		if (!purchase())
		{
			return false;
		}
		apply_effects();
		return true;
	}

	public virtual void apply_effects()
	{}
	#endregion //Public/Private Functions
}
