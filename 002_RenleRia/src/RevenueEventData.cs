using System;
using System.Collections.Generic;

/// <summary>
/// Revenue event data to be included as preassigned params for kontagent. 
/// Allows to specify revenue amount (required field), details about the revenue received
/// (transaction type) and additional custom data to be included with the Kontagent revenue
/// message
/// </summary>
public class RevenueEventData
{
	/// <summary>
	/// Stays 0 when the constructor is given a non-positive amount, because the setter rejects it.
	/// </summary>
	private int m_revenue_amount;
	private RevenueTransactionType m_transaction_type;
	private Dictionary<string,string>  m_additional_data;
	
	/// <summary>
	/// Init with required revenue amount and transaction type as direct (the default)
	/// with no additional data
	/// </summary>
	/// <param name="revenue_amount_in_cents">
	/// Revenue amount in cents
	/// </param>
	public RevenueEventData (int revenue_amount_in_cents) : this(revenue_amount_in_cents,
                                                                 RevenueTransactionType.Direct,
                                                                 null)
	{
	}
	
	/// <summary>
	/// Initializes the object with revenue amount and transaction type with no additional data
	/// </summary>
	/// <param name="revenue_amount_in_cents">
	/// Revenue amount in cents
	/// </param>
	/// <param name="transaction_type">
	/// Type of transaction revenue occurred.
	/// </param>
	public RevenueEventData (int revenue_amount_in_cents,
	                         RevenueTransactionType transaction_type) : this(revenue_amount_in_cents,
                                                                         transaction_type,
                                                                         null)
	{
	}
	
	/// <summary>
	/// Initializes the object with revenue amount, transaction type and optional additional data
	/// </summary>
	/// <param name="revenue_amount_in_cents">
	/// Revenue amount in cents
	/// </param>
	/// <param name="transaction_type">
	/// Type of transaction revenue occurred.
	/// </param>
	/// <param name="additional_data">
	/// Additional data.
	/// </param>
	public RevenueEventData (int revenue_amount_in_cents,
	                         RevenueTransactionType transaction_type,
	                         Dictionary<string,string> additional_data)
	{
		// This goes through the property setter, so 0 or negative amounts only log a warning and
		// the amount stays 0.
		RevenueAmount = revenue_amount_in_cents;
		RevenueType = transaction_type;
		// Stored by reference and may be null. Later changes to the caller's dictionary show up
		// here.
		AdditionalData = additional_data;
	}
	
	/// <summary>
	/// Gets or sets the revenue amount in cents.
	/// Required!
	/// </summary>
	/// <value>
	/// <c>int</c>
	/// </value>
	public int RevenueAmount
	{
		get{ return m_revenue_amount; }
		set{ 

			// Non-positive values are rejected with a warning and the previous amount is kept.
			if (value > 0) {
				m_revenue_amount = value;
			} else {
				DebugManager.log(LogLevel.LogWarning,"Attempting to set Revenue Event Data to a non-positive amount");
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the revenue transaction type.
	/// </summary>
	/// <value>
	/// <c>RevenueTransactionType</c>
	/// </value>
	public RevenueTransactionType RevenueType
	{
		get{ return m_transaction_type; }
		set{ m_transaction_type = value; }
	}
	
	/// <summary>
	/// Gets or sets the additional revenue event data.
	/// Optional!
	/// </summary>
	/// <value>
	/// <c>Dictionary<string,string></c>
	/// </value>
	public Dictionary<string,string>  AdditionalData
	{
		get{ return m_additional_data; }
		set{ m_additional_data = value; }
	}
}
