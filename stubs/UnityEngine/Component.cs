// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (the engine is not here): parts of a GameObject;
// a MonoBehaviour's coroutines and Invoke run in the frame loop (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Component passes every lookup and message call on to the GameObject in m_game_object, so
    /// nearly all of its members need that field set. Behaviour sends OnEnable or OnDisable only
    /// when its switch changes isActiveAndEnabled on an awoken component. MonoBehaviour hands its
    /// coroutines and Invoke calls to Engine, which keeps them per owner.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_game_object;
        internal bool m_awoken;

        public GameObject gameObject { get { return m_game_object; } }
        public Transform transform { get { return m_game_object?.transform; } }
        public override string name { get { return m_game_object != null ? m_game_object.name : base.name; } set { if (m_game_object != null) m_game_object.name = value; else base.name = value; } }
        public string tag { get { return m_game_object.tag; } set { m_game_object.tag = value; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public bool CompareTag(string tag) { return m_game_object.CompareTag(tag); }

        public Component GetComponent(Type type) { return m_game_object.GetComponent(type); }
        public T GetComponent<T>() { return m_game_object.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_game_object.GetComponent(type); }
        public Component[] GetComponents(Type type) { return m_game_object.GetComponents(type); }
        public T[] GetComponents<T>() { return m_game_object.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_game_object.GetComponents(results); }
        public Component GetComponentInChildren(Type type) { return m_game_object.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return m_game_object.GetComponentInChildren(type, includeInactive); }
        public T GetComponentInChildren<T>() { return m_game_object.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_game_object.GetComponentInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type) { return m_game_object.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_game_object.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_game_object.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_game_object.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_game_object.GetComponentsInChildren(includeInactive, results); }
        public Component GetComponentInParent(Type type) { return m_game_object.GetComponentInParent(type); }
        public T GetComponentInParent<T>() { return m_game_object.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return m_game_object.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_game_object.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_game_object.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_game_object.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_game_object.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_game_object.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_game_object.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_game_object.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_game_object.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_game_object.BroadcastMessage(methodName, parameter, options); }
        public void SendMessageUpwards(string methodName) { m_game_object.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { m_game_object.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_game_object.SendMessageUpwards(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                bool was = isActiveAndEnabled;
                m_enabled = value;
                if (m_game_object != null && m_awoken && was != isActiveAndEnabled) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_game_object != null && m_game_object.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        /// <summary>
        /// In this stub the flag is a plain stored value with no effect of its own, while in Unity
        /// clearing it skips the GUI layout pass of OnGUI.
        /// </summary>
        public bool useGUILayout { get; set; }
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Engine.Invoke(this, methodName, value);
            var routine = result as IEnumerator;
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            Coroutine c = Engine.StartCoroutine(this, routine);
            c.m_method_name = methodName;
            return c;
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.m_routine == routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.m_method_name == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
    }
}
