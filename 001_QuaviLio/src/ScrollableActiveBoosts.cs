/*
 * Lists the active timed boosts, sorted by weight. While enabled, a coroutine calls refresh every
 * REFRESH_RATE seconds. fetch_data reuses the array built in Awake and only swaps in the current
 * boost objects.
 */
using System.Collections;
using UnityEngine;

public class ScrollableActiveBoosts : ScreenScrollable
{
    #region Private
    private SortableActiveBoost[] m_data;
    #endregion

    #region Constants
    /// <summary>
    /// A single static wait object is cached and shared by every instance and every loop iteration.
    /// </summary>
    private static readonly WaitForSeconds REFRESH_WAIT = new WaitForSeconds(REFRESH_RATE);
    #endregion

    protected override void Awake()
    {
        base.Awake();

        TimedBoostBase[] active_boosts = BoostManager.get_timed_boosts();
        m_data = new SortableActiveBoost[active_boosts.Length];

        for (int i = 0; i < m_data.Length; i++)
        {
            m_data[i] = new SortableActiveBoost(active_boosts[i]);
        }

        SortingHelper.sort(m_data, SortType.Weight);
        m_scrollable_base.rebuild(m_data);
    }

    private void OnEnable()
    {
        StartCoroutine(timer_refresh());
    }

    private void OnDisable()
    {
        // This stops every coroutine on this component, including the refresh loop.
        StopAllCoroutines();
    }

    private IEnumerator timer_refresh()
    {
        // its refreshing time Mario!
        while (true)
        {
            yield return REFRESH_WAIT;
            refresh();
        }
    }
    
    protected override ISortable[] fetch_data()
    {
        TimedBoostBase[] active_boosts = BoostManager.get_timed_boosts();
        // Writes into the array sized in Awake. The current number of boosts must not exceed the
        // number present at Awake.
        for (int i = 0; i < active_boosts.Length; i++)
        {
            m_data[i].TimedBoost = active_boosts[i];
        }

        SortingHelper.sort(m_data, SortType.Weight);
        return m_data;
    }
}
