/*
 * Base for screens that show a list through a UIScrollableBase on the same GameObject. Awake finds
 * and sets up that component, and subclasses supply the list through fetch_data.
 * refresh_scrollable_base decides whether to refresh what is shown or to rebuild from fresh data,
 * and a rebuild restores the earlier scroll position.
 */
using UnityEngine;

public abstract class ScreenScrollable : MonoBehaviour
{
    #region Variables
    protected UIScrollableBase m_scrollable_base = null;
    #endregion

    #region Members
    public const float REFRESH_RATE = 0.1f;
    #endregion

    public bool IsScrollableDirty
    {
        get
        {
            // The list counts as dirty while the base's counter is above zero.
            return (m_scrollable_base.DirtyCounter > 0);
        }
    }

    public virtual void refresh()
    {
        m_scrollable_base.refresh();
    }

    protected virtual void toggle_additional_input(bool available)
    {
        m_scrollable_base.toggle_additional_input(available);
    }

    /// <summary>
    /// An empty or null list always forces a rebuild. A non-empty list drops delay_callback, so any
    /// rebuild happens at once. For example, with data present and is_data_dirty false, it only
    /// refreshes. With no data and a callback given, it waits 0.1 s, then rebuilds, snaps and calls
    /// the callback.
    /// </summary>
    protected void refresh_scrollable_base(bool is_data_dirty = false, System.Action delay_callback = null)
    {
        if (m_scrollable_base.Data.is_null_or_empty<ISortable>())
        {
            is_data_dirty = true;
        }
        else
        {
            delay_callback = null;
        }

        if (!is_data_dirty)
        {
            m_scrollable_base.refresh();
        }
        else
        {
            // The index is read before the rebuild so the same position can be restored afterward.
            int scroll_index = m_scrollable_base.ScrollIndex;

            if (delay_callback == null)
            {
                m_scrollable_base.rebuild(fetch_data());
                m_scrollable_base.snap_to_index(scroll_index);
            }
            else
            {
                GameHelper.wait_to_call(this, () =>
                {
                    m_scrollable_base.rebuild(fetch_data());
                    m_scrollable_base.snap_to_index(scroll_index);

                    if (delay_callback != null)
                    {
                        delay_callback();
                    }
                },
                REFRESH_RATE);
            }
        }
    }

    /// <summary>
    /// Subclasses that override this must call base.Awake first, because m_scrollable_base is only
    /// assigned here.
    /// </summary>
    protected virtual void Awake()
    {
        m_scrollable_base = gameObject.GetComponent<UIScrollableBase>();
        m_scrollable_base.setup(null);
    }

    protected abstract ISortable[] fetch_data();
}
