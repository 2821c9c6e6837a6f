// Stand-in for Unity's Android bridge (the engine is not here): this is the editor, not an Android device, so no
// Java class is reached; Call/CallStatic/Get/GetStatic do nothing and give default values (null), logging nothing.
// The exception: the static methods of the Java classes of the maker's renleria plug-in are answered by its stand-in
// (stubs/renleria/RenleRiaAndroidPlugin.cs), by class name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every JNI handle these classes give is IntPtr.Zero, and nothing is ever attached, found or
    /// released, unlike Unity on a device.
    /// </summary>
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_class_name;

        public AndroidJavaObject(string className, params object[] args) { m_class_name = className; }
        public AndroidJavaObject(string className, string[] args) : this(className, (object[])args) { }
        public AndroidJavaObject(string className, AndroidJavaObject[] args) : this(className, (object[])args) { }
        public AndroidJavaObject(string className, AndroidJavaClass[] args) : this(className, (object[])args) { }
        public AndroidJavaObject(string className, AndroidJavaProxy[] args) : this(className, (object[])args) { }
        public AndroidJavaObject(string className, AndroidJavaRunnable[] args) : this(className, (object[])args) { }
        internal AndroidJavaObject(string className, bool _) { m_class_name = className; }

        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        /// The Java classes that have a stand-in here, by name: their static methods, called with the method's name and
        /// arguments.
        private static readonly Dictionary<string, Func<string, object[], object>> s_java_stand_ins = new Dictionary<string, Func<string, object[], object>>
        {
            { RenleRiaAndroidPlugin.MANAGER_BINDINGS_CLASS, RenleRiaAndroidPlugin.call_manager_bindings },
            { RenleRiaAndroidPlugin.HTTP_CALL_CLASS, RenleRiaAndroidPlugin.call_http_call },
        };

        private object call_static(string methodName, object[] args)
        {
            return m_class_name != null && s_java_stand_ins.TryGetValue(m_class_name, out var stand_in) ? stand_in(methodName, args ?? new object[0]) : null;
        }

        public void CallStatic(string methodName, params object[] args) { call_static(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return call_static(methodName, args) is ReturnType value ? value : default(ReturnType); }
        public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
        public override string ToString() { return m_class_name ?? base.ToString(); }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        /// <summary>
        /// Releases nothing in this stub, unlike Unity, whose Dispose frees the object's Java
        /// reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;
        public AndroidJavaProxy(string javaInterface) : this(new AndroidJavaClass(javaInterface)) { }
        public AndroidJavaProxy(AndroidJavaClass javaInterface) { this.javaInterface = javaInterface; }
        public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }
        public virtual AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs) { return null; }
        public virtual bool equals(AndroidJavaObject obj) { return false; }
        public virtual int hashCode() { return GetHashCode(); }
        public virtual string toString() { return ToString(); }
    }

    public sealed class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
        public static int DetachCurrentThread() { return 0; }
        public static int GetVersion() { return 0; }
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        /// <summary>
        /// No Java exception is ever pending in this stub, so this always gives IntPtr.Zero, unlike
        /// Unity.
        /// </summary>
        public static IntPtr ExceptionOccurred() { return IntPtr.Zero; }
        public static void ExceptionClear() { }
        public static void ExceptionDescribe() { }
        public static IntPtr NewStringUTF(string bytes) { return IntPtr.Zero; }
        public static void DeleteLocalRef(IntPtr obj) { }
        public static void DeleteGlobalRef(IntPtr obj) { }
        public static IntPtr NewGlobalRef(IntPtr obj) { return IntPtr.Zero; }
    }

    public sealed class AndroidJNIHelper
    {
        public static bool debug { get; set; }
        public static IntPtr GetClass(string name) { return IntPtr.Zero; }
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName) { return IntPtr.Zero; }
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return IntPtr.Zero; }
        public static IntPtr CreateJavaRunnable(AndroidJavaRunnable jrunnable) { return IntPtr.Zero; }
        public static IntPtr CreateJavaProxy(AndroidJavaProxy proxy) { return IntPtr.Zero; }
    }
}
