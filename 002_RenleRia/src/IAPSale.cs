using System;

/// <summary>
/// Base of the sales. IAPManager.process_sales asks every sale should_activate and makes the first one that
/// answers true the active sale; the sale is told through activate_internal / deactivate_internal.
/// </summary>
public abstract class IAPSale : IIAPSale
{
	/// <summary>
	/// The name given by the IAPSaleName attribute, or the class name when it has none.
	/// </summary>
	public string Name
	{
		get
		{
			IAPSaleNameAttribute attribute = (IAPSaleNameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(IAPSaleNameAttribute));
			return attribute != null ? attribute.Name : GetType().Name;
		}
	}

	/// <summary>
	/// True between activate and deactivate.
	/// </summary>
	public bool IsActive { get; private set; }

	/// <summary>
	/// Whether the sale should be the active one now.
	/// </summary>
	public abstract bool should_activate();

	/// <summary>
	/// The sale's own work when it becomes active.
	/// </summary>
	protected abstract void activate_internal();

	/// <summary>
	/// The sale's own work when it stops being active.
	/// </summary>
	protected abstract void deactivate_internal();

	/// <summary>
	/// Makes the sale active; does nothing when it already is.
	/// </summary>
	public void activate()
	{
		if (IsActive)
		{
			return;
		}

		IsActive = true;
		activate_internal();
	}

	/// <summary>
	/// Makes the sale inactive; does nothing when it is not active.
	/// </summary>
	public void deactivate()
	{
		if (!IsActive)
		{
			return;
		}

		IsActive = false;
		deactivate_internal();
	}
}
