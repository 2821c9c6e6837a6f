// Stand-in for EZData's Context (not in the repo): the base of view models. The bindings ask it for the
// Property, Collection or command at a dotted path ("ViewModel.State.CoinCount"): each part is a property or
// field (static or not) of the object reached so far; the last part X is found as a member "XProperty" (or X)
// holding a Property<T>, or as a method X for a command.
using System;
using System.Reflection;

namespace EZData
{
    public class Context
    {
        private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        private static readonly object s_missing = new object();

        /// The property of type T at the path, or null when there is none.
        public Property<T> FindProperty<T>(string path, object binding)
        {
            object owner = FindOwner(path, out string leaf);
            if (owner == null) return null;
            return GetMember(owner, leaf + "Property") as Property<T> ?? GetMember(owner, leaf) as Property<T>;
        }
        /// The property (of any type) at the path, or null.
        public Property FindProperty(string path, object binding)
        {
            object owner = FindOwner(path, out string leaf);
            if (owner == null) return null;
            return GetMember(owner, leaf + "Property") as Property ?? GetMember(owner, leaf) as Property;
        }
        /// The collection at the path, or null.
        public Collection FindCollection(string path, object binding)
        {
            object owner = FindOwner(path, out string leaf);
            if (owner == null) return null;
            return GetMember(owner, leaf) as Collection ?? GetMember(owner, leaf + "Property") as Collection;
        }
        /// The parameterless method at the path, bound to its object, or null.
        public Delegate FindCommand(string path, object binding)
        {
            object owner = FindOwner(path, out string leaf);
            if (owner == null) return null;
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(leaf, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null || m.ReturnType != typeof(void)) continue;
                return m.IsStatic ? Delegate.CreateDelegate(typeof(Action), m) : Delegate.CreateDelegate(typeof(Action), owner, m);
            }
            return null;
        }

        /// The object that holds the last part of the path (this context for a one-part path).
        private object FindOwner(string path, out string leaf)
        {
            leaf = null;
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Split('.');
            object current = this;
            for (int i = 0; i < parts.Length - 1 && current != null; i++)
            {
                object next = GetMember(current, parts[i] + "Property");
                if (next is Property p) next = p.GetObjectValue();
                else
                {
                    next = GetMember(current, parts[i]);
                    if (next is Property q) next = q.GetObjectValue();
                }
                current = next == s_missing ? null : next;
                if (current is UnityEngine.Object uo && uo == null) current = null;
            }
            leaf = parts[parts.Length - 1];
            return current;
        }
        /// The value of the named property or field of the object, or s_missing.
        private static object GetMember(object owner, string name)
        {
            Type type = owner.GetType();
            PropertyInfo pi = null;
            for (Type t = type; t != null && pi == null; t = t.BaseType)
                pi = t.GetProperty(name, MemberFlags | BindingFlags.DeclaredOnly);
            if (pi != null && pi.GetIndexParameters().Length == 0 && pi.GetGetMethod(true) != null)
                return pi.GetValue(pi.GetGetMethod(true).IsStatic ? null : owner);
            FieldInfo fi = null;
            for (Type t = type; t != null && fi == null; t = t.BaseType)
                fi = t.GetField(name, MemberFlags | BindingFlags.DeclaredOnly);
            if (fi != null) return fi.GetValue(fi.IsStatic ? null : owner);
            return s_missing;
        }
    }
}
