using System;

namespace UnitTest
{
	/// <summary>
	/// Marks a public or private instance method of a TestCase subclass as a test: UnitTestManager finds it by
	/// reflection and calls it without arguments. It returns void, or a TestCasePhase to go on after a delay.
	/// Phase methods that a test names carry no attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class UnitTestMethodAttribute : Attribute
	{
	}
}
