// Stand-in for EZData's Collection and Collection<T> (not in the repo): a list of view-model items with a
// selected item, that tells its listeners about inserted and removed items, clearing and selection changes.
using System.Collections;
using System.Collections.Generic;

namespace EZData
{
    public delegate void ItemInsertDelegate(int position, object item);
    public delegate void ItemRemoveDelegate(int position);
    public delegate void ItemsClearDelegate();
    public delegate void SelectionChangeDelegate();

    /// A collection of any item type, as list bindings keep it.
    public abstract class Collection
    {
        public event ItemInsertDelegate OnItemInsert;
        public event ItemRemoveDelegate OnItemRemove;
        public event ItemsClearDelegate OnItemsClear;
        public event SelectionChangeDelegate OnSelectionChange;

        private readonly Property<int> m_selected_index = new Property<int>(-1);

        public abstract int Count { get; }
        /// The item at the index as an object (null out of range).
        public abstract object GetBaseItem(int index);
        /// The index of the selected item, -1 for none.
        public Property<int> SelectedIndexProperty { get { return m_selected_index; } }
        public int SelectedIndex { get { return m_selected_index.GetValue(); } }
        public bool HasSelection { get { return SelectedIndex >= 0; } }

        /// Selects the item at the index; an index out of range selects nothing.
        public void SelectItem(int index)
        {
            if (index < 0 || index >= Count) index = -1;
            if (index == SelectedIndex) return;
            m_selected_index.SetValue(index);
            OnSelectionChange?.Invoke();
        }
        protected void RaiseInsert(int position, object item) { OnItemInsert?.Invoke(position, item); }
        protected void RaiseRemove(int position) { OnItemRemove?.Invoke(position); }
        protected void RaiseClear() { OnItemsClear?.Invoke(); }
        protected void SetSelectedIndexQuietly(int index) { m_selected_index.SetValue(index); }
        protected void RaiseSelectionChange() { OnSelectionChange?.Invoke(); }
    }

    /// A list of T; with autoSelect the first item added is selected.
    public class Collection<T> : Collection, IEnumerable<T>
    {
        private readonly List<T> m_items = new List<T>();
        private readonly bool m_auto_select;

        public Collection() : this(false) { }
        public Collection(bool autoSelect) { m_auto_select = autoSelect; }

        public override int Count { get { return m_items.Count; } }
        public IEnumerable<T> Items { get { return m_items.ToArray(); } }
        /// The item at the index, or default(T) out of range.
        public T GetItem(int index) { return index >= 0 && index < m_items.Count ? m_items[index] : default(T); }
        public override object GetBaseItem(int index) { return GetItem(index); }
        /// The selected item, or default(T) when none is selected.
        public T SelectedItem { get { return GetItem(SelectedIndex); } }
        public int IndexOf(T item) { return m_items.IndexOf(item); }

        public void Add(T item) { Insert(m_items.Count, item); }
        public void Insert(int position, T item)
        {
            m_items.Insert(position, item);
            RaiseInsert(position, item);
            if (SelectedIndex >= position) { SetSelectedIndexQuietly(SelectedIndex + 1); }
            else if (m_auto_select && SelectedIndex < 0) SelectItem(0);
        }
        public bool Remove(T item)
        {
            int index = m_items.IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }
        /// Removes the item; removing the selected one moves the selection to its neighbour (or none).
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= m_items.Count) return;
            m_items.RemoveAt(index);
            RaiseRemove(index);
            int selected = SelectedIndex;
            if (selected > index) SetSelectedIndexQuietly(selected - 1);
            else if (selected == index)
            {
                SetSelectedIndexQuietly(-1);
                if (m_items.Count > 0 && m_auto_select) SelectItem(System.Math.Min(index, m_items.Count - 1));
                else RaiseSelectionChange();
            }
        }
        /// Removes every item and the selection.
        public void Clear()
        {
            bool had_selection = SelectedIndex >= 0;
            m_items.Clear();
            SetSelectedIndexQuietly(-1);
            RaiseClear();
            if (had_selection) RaiseSelectionChange();
        }
        /// Selects the item (nothing when it is not in the list).
        public void SelectItem(T item) { SelectItem(m_items.IndexOf(item)); }

        public IEnumerator<T> GetEnumerator() { return ((IEnumerable<T>)m_items.ToArray()).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
