// Stand-in for UnityEngine.Assertions (the engine is not here): a failed assertion is logged as an Assert and,
// when Assert.raiseExceptions is set, thrown as an AssertionException. As in Unity, the calls are kept only where
// UNITY_ASSERTIONS is defined (the editor and development builds).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Every overload funnels into a two- or four-argument form whose test calls Fail. Fail
    /// prefixes the text and then either throws it with the user message kept apart or passes the
    /// joined text to Debug.Assert. For types derived from UnityEngine.Object, equality and null
    /// tests use that class's == operator, not the comparer.
    /// </summary>
    public class AssertionException : Exception
    {
        private readonly string m_user_message;
        public AssertionException(string message, string userMessage) : base(message) { m_user_message = userMessage; }
        public override string Message { get { return m_user_message != null ? base.Message + "\n" + m_user_message : base.Message; } }
    }

    [DebuggerStepThrough]
    public static class Assert
    {
        public static bool raiseExceptions = true;

        private static void Fail(string message, string userMessage)
        {
            string text = "Assertion failure. " + message;
            if (raiseExceptions) throw new AssertionException(text, userMessage);
            UnityEngine.Debug.Assert(false, userMessage != null ? text + "\n" + userMessage : text);
        }
        private static string Show(object o) { return o == null ? "null" : o.ToString(); }

        [Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition) { IsTrue(condition, null); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False\nExpected: True", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition) { IsFalse(condition, null); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True\nExpected: False", message); }

        [Conditional("UNITY_ASSERTIONS")] public static void AreApproximatelyEqual(float expected, float actual) { AreApproximatelyEqual(expected, actual, null, 0.00001f); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreApproximatelyEqual(float expected, float actual, string message) { AreApproximatelyEqual(expected, actual, message, 0.00001f); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreApproximatelyEqual(float expected, float actual, float tolerance) { AreApproximatelyEqual(expected, actual, null, tolerance); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void AreApproximatelyEqual(float expected, float actual, string message, float tolerance)
        {
            if (Math.Abs(actual - expected) > tolerance) Fail("Values are not close enough.\nExpected: " + expected + " == " + actual, message);
        }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotApproximatelyEqual(float expected, float actual) { AreNotApproximatelyEqual(expected, actual, null, 0.00001f); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotApproximatelyEqual(float expected, float actual, string message) { AreNotApproximatelyEqual(expected, actual, message, 0.00001f); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotApproximatelyEqual(float expected, float actual, float tolerance) { AreNotApproximatelyEqual(expected, actual, null, tolerance); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void AreNotApproximatelyEqual(float expected, float actual, string message, float tolerance)
        {
            if (Math.Abs(actual - expected) <= tolerance) Fail("Values are too close.\nExpected: " + expected + " != " + actual, message);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null, EqualityComparer<T>.Default); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual, string message) { AreEqual(expected, actual, message, EqualityComparer<T>.Default); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void AreEqual<T>(T expected, T actual, string message, IEqualityComparer<T> comparer)
        {
            bool equal = typeof(Object).IsAssignableFrom(typeof(T)) ? (Object)(object)expected == (Object)(object)actual : comparer.Equals(actual, expected);
            if (!equal) Fail("Values are not equal.\nExpected: " + Show(expected) + " == " + Show(actual), message);
        }
        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual(Object expected, Object actual, string message) { if (expected != actual) Fail("Values are not equal.\nExpected: " + Show(expected) + " == " + Show(actual), message); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null, EqualityComparer<T>.Default); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual, string message) { AreNotEqual(expected, actual, message, EqualityComparer<T>.Default); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void AreNotEqual<T>(T expected, T actual, string message, IEqualityComparer<T> comparer)
        {
            bool equal = typeof(Object).IsAssignableFrom(typeof(T)) ? (Object)(object)expected == (Object)(object)actual : comparer.Equals(actual, expected);
            if (equal) Fail("Values are equal.\nExpected: " + Show(expected) + " != " + Show(actual), message);
        }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual(Object expected, Object actual, string message) { if (expected == actual) Fail("Values are equal.\nExpected: " + Show(expected) + " != " + Show(actual), message); }

        [Conditional("UNITY_ASSERTIONS")] public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void IsNull<T>(T value, string message) where T : class
        {
            bool is_null = value is Object o ? o == null : value == null;
            if (!is_null) Fail("Value was not Null\nExpected: Value was Null", message);
        }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNull(Object value, string message) { if (value != null) Fail("Value was not Null\nExpected: Value was Null", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }
        [Conditional("UNITY_ASSERTIONS")]
        public static void IsNotNull<T>(T value, string message) where T : class
        {
            bool is_null = value is Object o ? o == null : value == null;
            if (is_null) Fail("Value was Null\nExpected: Value was not Null", message);
        }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNotNull(Object value, string message) { if (value == null) Fail("Value was Null\nExpected: Value was not Null", message); }
    }
}
