using System;

namespace UnitTest
{
	/// <summary>
	/// The checks a test makes. A failed check never throws, so the checks after it still run: it logs an error
	/// naming the running test and marks that test failed (UnitTestManager reports it at the end).
	/// </summary>
	public static class Assert
	{
		/// <summary>
		/// The condition must hold.
		/// </summary>
		public static void isTrue(bool condition, string message = null)
		{
			if (!condition)
			{
				fail("isTrue: the condition is false", message);
			}
		}

		/// <summary>
		/// The condition must not hold.
		/// </summary>
		public static void isFalse(bool condition)
		{
			if (condition)
			{
				fail("isFalse: the condition is true", null);
			}
		}

		/// <summary>
		/// The value must be null; a destroyed engine object counts as null, as it does with ==.
		/// </summary>
		public static void isNull(object value)
		{
			if (!is_null(value))
			{
				fail("isNull: got " + describe(value), null);
			}
		}

		/// <summary>
		/// The value must not be null (nor a destroyed engine object).
		/// </summary>
		public static void isNotNull(object value)
		{
			if (is_null(value))
			{
				fail("isNotNull: got null", null);
			}
		}

		/// <summary>
		/// The actual value must equal the expected one: numbers by value whatever their types (5 equals 5L and
		/// 5f), others by Equals (so objects and arrays by reference).
		/// </summary>
		public static void isEqual(object expected, object actual, string message = null)
		{
			if (!are_equal(expected, actual))
			{
				fail("isEqual: expected " + describe(expected) + " but got " + describe(actual), message);
			}
		}

		private static bool is_null(object value)
		{
			return value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null);
		}

		private static bool are_equal(object expected, object actual)
		{
			if (is_null(expected) || is_null(actual))
			{
				return is_null(expected) && is_null(actual);
			}
			if (expected.Equals(actual))
			{
				return true;
			}
			// Enums are compared as themselves above; only plain numbers of different types get here.
			if (is_number(expected) && is_number(actual))
			{
				return Convert.ToDouble(expected) == Convert.ToDouble(actual);
			}
			return false;
		}

		private static bool is_number(object value)
		{
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return !value.GetType().IsEnum;
				default:
					return false;
			}
		}

		private static string describe(object value)
		{
			if (is_null(value))
			{
				return "null";
			}
			return value is string ? "\"" + value + "\"" : value + " (" + value.GetType().Name + ")";
		}

		private static void fail(string check, string message)
		{
			UnitTestManager.report_failure(string.IsNullOrEmpty(message) ? check : check + ": " + message);
		}
	}
}
