using System.Collections.Generic;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// The running sweepstakes promotion: what kind of prizes it gives (a SweepstakesPromotionType name), its legal
	/// disclosure and the page of its official rules.
	/// </summary>
	public struct PromotionInfo
	{
		/// <summary>
		/// A SweepstakesPromotionType name, e.g. "VirtualCurrency" or "GiftCard".
		/// </summary>
		public string Type { get; private set; }

		/// <summary>
		/// The disclosure text shown with the sweepstakes.
		/// </summary>
		public string DisclosureText { get; private set; }

		/// <summary>
		/// The address of the official rules.
		/// </summary>
		public string RulesURL { get; private set; }

		/// <summary>
		/// Reads "type", "disclosure_text" and "rules_url".
		/// </summary>
		public PromotionInfo(IDictionary<string, object> data) : this()
		{
			Type = SweepstakesJson.get_string(data, "type");
			DisclosureText = SweepstakesJson.get_string(data, "disclosure_text");
			RulesURL = SweepstakesJson.get_string(data, "rules_url");
		}
	}
}
