using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list of at most Capacity items, oldest first: adding to a full buffer drops the oldest item.
/// Enumerates from the oldest to the newest.
/// </summary>
public class CircularBuffer<T> : IEnumerable<T>
{
	/// <summary>
	/// The storage; m_start is the oldest item's slot and the items follow it round the end.
	/// </summary>
	private readonly T[] m_items;

	/// <summary>
	/// The slot of the oldest item.
	/// </summary>
	private int m_start;

	/// <summary>
	/// The number of items held.
	/// </summary>
	private int m_count;

	/// <summary>
	/// A buffer of the given capacity holding the given items, oldest first (none when null). More items
	/// than the capacity is an error: the caller must choose which to keep.
	/// </summary>
	public CircularBuffer(int capacity, T[] items)
	{
		if (capacity < 1)
		{
			throw new ArgumentOutOfRangeException("capacity", "The capacity of a circular buffer must be at least 1.");
		}

		if (items != null && items.Length > capacity)
		{
			throw new ArgumentException("Too many items (" + items.Length + ") for a circular buffer of capacity " + capacity + ".", "items");
		}

		m_items = new T[capacity];
		if (items != null)
		{
			Array.Copy(items, m_items, items.Length);
			m_count = items.Length;
		}
	}

	/// <summary>
	/// Adds the item as the newest; when the buffer is full the oldest item is dropped to make room.
	/// </summary>
	public void Add(T item)
	{
		if (m_count < m_items.Length)
		{
			m_items[(m_start + m_count) % m_items.Length] = item;
			m_count++;
			return;
		}

		m_items[m_start] = item;
		m_start = (m_start + 1) % m_items.Length;
	}

	/// <summary>
	/// The items from the oldest to the newest.
	/// </summary>
	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < m_count; i++)
		{
			yield return m_items[(m_start + i) % m_items.Length];
		}
	}

	/// <summary>
	/// The items from the oldest to the newest.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
