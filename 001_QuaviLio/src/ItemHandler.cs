/*
 * Subscribes to the collection and gutter detector events, queues each reported item once, and
 * hands the items to ItemCollector when process_queues runs. init and unsubscribe add and remove
 * the same two listeners, so calling init a second time without unsubscribe would deliver each
 * event twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemHandler : Singleton<ItemHandler>
{
	const int DEBUG_DELAYED_OBJECT_COLLECT_PER_FRAME = 5;

	Queue<ItemCollectable> m_collection_queue = new Queue<ItemCollectable>();
	Queue<ItemCollectable> m_gutter_queue = new Queue<ItemCollectable>();

	public bool IsInCollectionQueue(ItemCollectable item)
	{
		return m_collection_queue.Contains(item);
	}

	public bool IsInGutterQueue(ItemCollectable item)
	{
		return m_gutter_queue.Contains(item);
	}

	public void unsubscribe()
	{
		DetectorCollection.on_collection_event -= on_collection_listener;
		DetectorGutter.on_gutter_event -= on_gutter_listener;
	}

	public void init()
	{
		StopwatchHelper.Start(string.Empty);

		DetectorCollection.on_collection_event += on_collection_listener;
		DetectorGutter.on_gutter_event += on_gutter_listener;

		StopwatchHelper.Stop(string.Empty);
	}

	/// <summary>
	/// Drains the whole collection queue before touching the gutter queue, so within one call every
	/// collection is handled before any gutter.
	/// </summary>
	public void process_queues()
	{
		while (m_collection_queue.Count > 0)
		{
			collect_internal(m_collection_queue.Dequeue());
		}

		while (m_gutter_queue.Count > 0)
		{
			gutter_internal(m_gutter_queue.Dequeue());
		}
	}

	public void on_collection_listener(ItemCollectable item)
	{
		// Contains keeps an item from being queued twice before the next process_queues.
		if (!m_collection_queue.Contains(item))
		{
			m_collection_queue.Enqueue(item);
		}
	}

	private void collect_internal(ItemCollectable item)
	{
		// Unity's overloaded null check also skips items that were destroyed while they waited in
		// the queue.
		if (item == null) { return; }
		Singleton<ItemCollector>.Instance.collect_item(item);
	}

	public void on_gutter_listener(ItemCollectable item)
	{
		if (!m_gutter_queue.Contains(item))
		{
			m_gutter_queue.Enqueue(item);
		}
	}

	private void gutter_internal(ItemCollectable item)
	{
		if (item == null) { return; }
		Singleton<ItemCollector>.Instance.gutter_item(item);
	}

	/// <summary>
	/// Adds gift coins to the player's waiting friend-coin gifts (as the debug "+10 Gift Coins" does).
	/// </summary>
	public void add_gift_coin_to_player(int amount)
	{
		GiftManager.get_instance().record_gift_received(GiftManager.GiftType.FriendCoin, amount);
	}

	/// <summary>
	/// Announces a special coin's effect with its machine popup; Teal (wall) coins show the coin
	/// walls popup, as the coin walls premium item does.
	/// </summary>
	public void play_special_message(Coin.Type coin_type)
	{
		if (coin_type == Coin.Type.Teal)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.BottomLeft, "CoinWalls", "OriginalMachine");
		}
	}
}
