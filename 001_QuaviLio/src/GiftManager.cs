/// <summary>
/// Counts gifts received from friends, per gift type, and keeps the counts in the save. Debug
/// helpers add gifts and lift the sending limit.
/// </summary>
public class GiftManager
{
	/// <summary>
	/// The kinds of gift friends can send.
	/// </summary>
	public enum GiftType
	{
		FriendCoin
	}

	private const string GIFT_COUNT_SAVE_KEY_FORMAT = "Gifts.{0}.Count";

	private static GiftManager s_instance = null;

	private bool m_unlimited_gifting = false;

	/// <summary>
	/// The one manager, made on first use.
	/// </summary>
	public static GiftManager get_instance()
	{
		if (s_instance == null)
		{
			s_instance = new GiftManager();
		}
		return s_instance;
	}

	/// <summary>
	/// Sets the number of gifts of a type waiting to be collected.
	/// </summary>
	public void update_gift_amount(GiftType gift_type, int amount)
	{
		SaveSystemHelper.set_int(get_save_key(gift_type), amount < 0 ? 0 : amount);
	}

	/// <summary>
	/// Adds received gifts of a type to the waiting count.
	/// </summary>
	public void record_gift_received(GiftType gift_type, int amount)
	{
		update_gift_amount(gift_type, SaveSystemHelper.get_int(get_save_key(gift_type), 0) + amount);
	}

	/// <summary>
	/// Debug: one more friend coin gift.
	/// </summary>
	public void add_gift_debug()
	{
		record_gift_received(GiftType.FriendCoin, 1);
	}

	/// <summary>
	/// Debug: removes the limit on how many gifts may be sent.
	/// </summary>
	public void enable_unlimited_gifting_debug()
	{
		m_unlimited_gifting = true;
	}

	private static string get_save_key(GiftType gift_type)
	{
		return string.Format(GIFT_COUNT_SAVE_KEY_FORMAT, gift_type);
	}
}
