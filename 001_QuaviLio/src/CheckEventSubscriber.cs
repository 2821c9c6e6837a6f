/*
 * Uses reflection to read an event's backing delegate field from T and checks whether a given
 * delegate is in its invocation list.
 */
using System;
using System.Reflection;

public class CheckEventSubscriber
{
	public static bool IsSubscribed<T, U>(string eventName, U delegateSubscriber, object eventClassInstance = null)
	{
		// If U is not a delegate type, this is null and the result is false.
		Delegate subscriber = delegateSubscriber as Delegate;
		Delegate eventDelegate = typeof(T).GetField(eventName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(eventClassInstance) as Delegate;
		if (eventDelegate != null)
		{
			Delegate[] invocationList = eventDelegate.GetInvocationList();
			foreach (Delegate obj in invocationList)
			{
				if (obj == subscriber)
				{
					return true;
				}
			}
		}
		return false;
	}
}
