/// <summary>
/// A sale as IAPManager reports it to listeners of on_active_sale_changed_event.
/// </summary>
public interface IIAPSale
{
	/// <summary>
	/// The name given by the sale's IAPSaleName attribute.
	/// </summary>
	string Name { get; }

	/// <summary>
	/// True while the sale is the active one.
	/// </summary>
	bool IsActive { get; }
}
