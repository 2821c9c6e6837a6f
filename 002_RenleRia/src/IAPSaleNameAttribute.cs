using System;

/// <summary>
/// Names a sale class; IAPManager.process_sales makes one instance of each named sale.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class IAPSaleNameAttribute : Attribute
{
	/// <summary>
	/// The sale's display name.
	/// </summary>
	public string Name { get; private set; }

	/// <summary>
	/// Names the sale class.
	/// </summary>
	public IAPSaleNameAttribute(string name)
	{
		Name = name;
	}
}
