using System;

/// <summary>
/// Names an offer action class: an offer's action entry "Name:value" makes an instance of the class carrying this
/// name and hands it the value (e.g. [IAPOfferActionName("Coins")] with "Coins:500").
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class IAPOfferActionNameAttribute : Attribute
{
	/// <summary>
	/// The action name the offer entries use.
	/// </summary>
	public string Name { get; private set; }

	/// <summary>
	/// Names the action class.
	/// </summary>
	public IAPOfferActionNameAttribute(string name)
	{
		Name = name;
	}
}
