/*
 * Gives each MonoBehaviour subclass a static Instance, kept per closed generic type in a
 * SingletonObject that finds the scene object on first read and caches it; subclasses may also
 * assign it.
 */
using UnityEngine;

public abstract partial class MonoBehaviourSingleton<T> : MonoBehaviour where T : class
{
    // <summary>
    // To declare inheritance
    // </summary>    
    protected MonoBehaviourSingleton() { }

    private static SingletonObject<T> s_singleton_object = new SingletonObject<T>();

    public static T Instance     
    {
        get { return s_singleton_object.Instance; }        
        protected set { s_singleton_object.Instance = value; }
    }
}

public class SingletonObject<T> where T : class
{
    public SingletonObject() { }

    private T m_instance;

    public T Instance
    {
        get
        {
            // ReferenceEquals skips Unity's overloaded null test, so a cached object that was
            // destroyed is still returned, not searched for again.
            if (object.ReferenceEquals(m_instance, null))
            {                
                m_instance = Object.FindObjectOfType(typeof(T)) as T;

                if (Application.isPlaying)
                {
                }
            }

            return m_instance;
        }

        set
        {
            m_instance = value;
        }
    }
}
