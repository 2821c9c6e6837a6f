// Stand-in for EZData's Property and Property<T> (not in the repo): a value of a view model that tells its
// listeners (OnChange, e.g. the NGUI bindings) when it changes.
using System;
using System.Collections.Generic;

namespace EZData
{
    /// The listener of a property: called after the value has changed.
    public delegate void NotifyPropertyChanged();

    /// A property of any value type, as the bindings keep it.
    public abstract class Property
    {
        /// Raised after the value has changed; listeners that are destroyed scripts are skipped.
        public event NotifyPropertyChanged OnChange;

        /// The value as an object.
        public abstract object GetObjectValue();
        /// The type of the value.
        public abstract Type ValueType { get; }

        protected void RaiseChange()
        {
            NotifyPropertyChanged handlers = OnChange;
            if (handlers == null) return;
            foreach (NotifyPropertyChanged h in handlers.GetInvocationList())
            {
                if (h.Target is UnityEngine.Object o && o == null) continue;
                h();
            }
        }
    }

    /// A value of type T; SetValue with a different value raises OnChange.
    public class Property<T> : Property
    {
        private T m_value;

        public Property() { }
        public Property(T value) { m_value = value; }

        public T GetValue() { return m_value; }
        /// Keeps the value and raises OnChange when it differs from the one held.
        public void SetValue(T value)
        {
            if (EqualityComparer<T>.Default.Equals(m_value, value)) return;
            m_value = value;
            RaiseChange();
        }
        public T Value { get { return GetValue(); } set { SetValue(value); } }
        public override object GetObjectValue() { return m_value; }
        public override Type ValueType { get { return typeof(T); } }
        public override string ToString() { return m_value == null ? "" : m_value.ToString(); }
    }
}
