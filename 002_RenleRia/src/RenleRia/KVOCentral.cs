/*
 * Keeps one static registry of callbacks, keyed first by observed object, then by key or message
 * name, then by the callback delegate itself. This keying stores each delegate once per object and
 * key. Each entry records whether it fires for will_change_key, did_change_key or
 * broadcast_message. Each of those methods calls only entries of its own type registered for the
 * exact object and key given. The first level matches by object equality, so callers must pass the
 * same instance when adding, notifying and removing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenleRia
{
	/**
	 * A low cost k/v notification and observer mechanic.
	 * o = observable object
	 * k = key
	 * o named object
	 * o has observer for observer
	 * o change "k"
	 * observer called with o.k = new_value
	 * check any observer o in o.observerset where o.observerset[key]
	 **/
	public class KVOCentral
	{
		public enum NotificationTypes
		{
			WillChange,
			DidChange,
			MessageBroadcast
		}

		/// <summary>
		/// Pairs the delegate with the notification type it was registered for.
		/// </summary>
		private struct Observer
		{
			public Action<string,object> m_action;
			public NotificationTypes m_notification_type;
		}

		/// <summary>
		/// obj -&gt; key -&gt; delegate -&gt; Observer. Because the delegate is the innermost key,
		/// a duplicate add is detected and removal needs no search.
		/// </summary>
		private static Dictionary<object, Dictionary<string, Dictionary<Action<string,object>, Observer>>> s_observers = new Dictionary<object, Dictionary<string, Dictionary<Action<string,object>, Observer>>>();

		/**
		 * Attach an observer to an objects key.
		 * if obj is null, will only be called for messages.
		 * if the key is null will not be added.
		 * The type, determines whether will be called as a possible variable change, or a message broadcast
		 **/
		public static bool add_observer(object obj, string key, NotificationTypes notification, Action<string,object> observer)
		{
			// A null obj is rejected with false, as are an empty key and a null observer.
			if(obj == null)
			{
				DebugManager.log(LogLevel.LogError, "Obj was null trying to add observer for key:"+key+" for type:"+notification.ToString());
				return false;
			}

			if(string.IsNullOrEmpty(key) || observer == null)
			{
				DebugManager.log(LogLevel.LogError, "key or observer is null");
				return false;
			}

			Observer o = new Observer();
			o.m_action = observer;
			o.m_notification_type = notification;

			if(!s_observers.ContainsKey(obj))
			{
				s_observers[obj] = new Dictionary<string, Dictionary<Action<string,object>, Observer>>();
			}

			if(!s_observers[obj].ContainsKey(key))
			{
				s_observers[obj][key] = new Dictionary<Action<string,object>, Observer>();
			}

			//dont add the same action again. but leaving the true value
			if(s_observers[obj][key].ContainsKey(observer))
			{
				// Re-adding keeps the first registration, including its notification type; adding
				// again with another type changes nothing.
				return true;
			}

			s_observers[obj][key].Add(observer, o);
			return true;
		}

		/**
		 * Removes an observer for an objects key. If the object is null, it removes any observer with the action and key.
		 **/
		public static void remove_observer(object obj, string key, Action<string,object> observer)
		{
			//If any of these are null... don't bother
			if(string.IsNullOrEmpty(key) || observer == null)
			{
				return;
			}

			//If object is null, then it means we should look through ALL the observers.
			if(obj == null)
			{
				// With a null obj, the scan removes the delegate from the first object that has it
				// under this key and then stops. Inner dictionaries left empty are not pruned on
				// this path.
				foreach(KeyValuePair<object, Dictionary<string, Dictionary<Action<string,object>, Observer>>> kvp in s_observers)
				{
					if(!kvp.Value.ContainsKey(key))
					{
						continue;
					}
					
					if(!kvp.Value[key].ContainsKey(observer))
					{
						continue;
					}
					
					kvp.Value[key].Remove(observer);
					break;
				}
				return;
			}

			//if the object isn't there, or the key for the object doesn't exist.
			if(!s_observers.ContainsKey(obj) || !s_observers[obj].ContainsKey(key))
			{
				return;
			}

			//if the key isn't there for the actions, don't try to remove it.
			if(s_observers[obj][key].ContainsKey(observer))
			{
				s_observers[obj][key].Remove(observer);
			}

			//check to see if the obj contains anymore actions for this key. if not, remove it from the main dictionary.
			if(s_observers[obj][key].Count == 0)
			{
				s_observers[obj].Remove(key);
			}

			//check to see if it contains any more keys, if not, remove it from the main dictionary.
			if(s_observers[obj].Count == 0)
			{
				s_observers.Remove(obj);
			}
		}

		/**
		 * Notify that the object and key saw a change
		 * Call any observer with type WillChange if obj is valid
		 **/
		public static void will_change_key(object obj, string key, object value)
		{
			if(obj == null || string.IsNullOrEmpty(key))
			{
				return;
			}

			if(!s_observers.ContainsKey(obj) || !s_observers[obj].ContainsKey(key))
			{
				return;
			}
			
			// Iterates over a copy, so a callback may add or remove observers for this key without
			// breaking the enumeration.
			foreach(KeyValuePair<Action<string,object>, Observer> kvp in new List<KeyValuePair<Action<string,object>, Observer>>(s_observers[obj][key]))
			{
				if(kvp.Value.m_notification_type == NotificationTypes.WillChange)
				{
					// Observers receive the key and the new value, not the observed object.
					kvp.Key(key, value);
				}
			}
		}

		/**
		 * See will change, but for the DidChange types
		 **/
		public static void did_change_key(object obj, string key, object value)
		{
			if(obj == null || string.IsNullOrEmpty(key))
			{
				return;
			}
			
			if(!s_observers.ContainsKey(obj) || !s_observers[obj].ContainsKey(key))
			{
				return;
			}
			
			foreach(KeyValuePair<Action<string,object>, Observer> kvp in new List<KeyValuePair<Action<string,object>, Observer>>(s_observers[obj][key]))
			{
				// Same copy-then-filter pass as will_change_key, keeping only DidChange entries.
				if(kvp.Value.m_notification_type == NotificationTypes.DidChange)
				{
					kvp.Key(key, value);
				}
			}
		}

		/**
		 * Broadcast a message to any observer interested. The message should signify what the action was and the relevant data.
		 * Will only be delivered if obj is not null.
		 **/
		public static void broadcast_message(object obj, string message, object data = null)
		{
			DebugManager.log(LogLevel.LogVerbose, "Entering broadcast_message with message:"+message);
			if(obj == null || string.IsNullOrEmpty(message))
			{
				DebugManager.log(LogLevel.LogDebug, "obj or message was null or empty");
				return;
			}
			
			// Observers register the message name as their key, so a broadcast reaches only
			// MessageBroadcast entries on this obj under that exact message.
			if(!s_observers.ContainsKey(obj) || !s_observers[obj].ContainsKey(message))
			{
				DebugManager.log(LogLevel.LogDebug,"obj not in observers");
				return;
			}

			//cache them away so we arent enumerating the collection everytime.
			List<Action<string,object>> calls_to_call = new List<Action<string, object>>();

			foreach(KeyValuePair<Action<string,object>, Observer> kvp in s_observers[obj][message])
			{
				if(kvp.Value.m_notification_type == NotificationTypes.MessageBroadcast)
				{
					calls_to_call.Add(kvp.Key);
				}
			}

			DebugManager.log(LogLevel.LogVerbose,"Calls to call:"+ calls_to_call.Count);
			// Handlers run after collection, so one that removes itself, as
			// Manager.native_finished does, does not disturb the loop. An exception from a handler
			// propagates to the caller and skips the remaining handlers.
			foreach(Action<string,object> a in calls_to_call)
			{
				DebugManager.log(LogLevel.LogVerbose,"Calling action:"+a.Method.Name);
				a(message, data);
			}
		}
	}
}
