// Stand-in for the Messenger plug-in (event messages by name), written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;

public enum MessengerMode { DONT_REQUIRE_LISTENER, REQUIRE_LISTENER }

/// <summary>The table the three Messenger classes share: each event name and its listeners.</summary>
static class MessengerTable {
	static readonly Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

	public static void Add (string eventType, Delegate handler) {
		Delegate d;
		listeners.TryGetValue(eventType, out d);
		Check(eventType, d, handler.GetType(), "Adding a listener to");
		listeners[eventType] = Delegate.Combine(d, handler);
	}

	public static void Remove (string eventType, Delegate handler) {
		Delegate d;
		// A name with no listeners is ignored here, where the Messenger plug-in throws on removing
		// a listener from an event it does not know.
		if (!listeners.TryGetValue(eventType, out d)) return;
		Check(eventType, d, handler.GetType(), "Removing a listener from");
		d = Delegate.Remove(d, handler);
		if (d == null) listeners.Remove(eventType);
		else listeners[eventType] = d;
	}

	/// <summary>The listeners to call, or null when there are none and none are required.</summary>
	public static T Get<T> (string eventType, MessengerMode mode) where T : Delegate {
		Delegate d;
		if (!listeners.TryGetValue(eventType, out d)) {
			if (mode == MessengerMode.REQUIRE_LISTENER)
				throw new InvalidOperationException("Broadcasting event \"" + eventType + "\" but no listener found.");
			return null;
		}
		Check(eventType, d, typeof(T), "Broadcasting");
		return (T)d;
	}

	/// <summary>
	/// Mismatched signatures throw InvalidOperationException here, as does a missing required
	/// listener in Get, where the plug-in throws its own ListenerException and BroadcastException.
	/// </summary>
	static void Check (string eventType, Delegate listening, Type wanted, string action) {
		if (listening != null && listening.GetType() != wanted)
			throw new InvalidOperationException(action + " event \"" + eventType + "\" with signature " + Signature(wanted)
				+ " but its listeners have signature " + Signature(listening.GetType()) + ".");
	}

	static string Signature (Type action) {
		return "(" + string.Join(", ", action.GetGenericArguments().Select(t => t.Name)) + ")";
	}
}

public static class Messenger {
	public static void AddListener (string eventType, Action handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener (string eventType, Action handler) { MessengerTable.Remove(eventType, handler); }

	public static void Broadcast (string eventType, MessengerMode mode = MessengerMode.REQUIRE_LISTENER) {
		Action handler = MessengerTable.Get<Action>(eventType, mode);
		if (handler != null) handler();
	}
}

public static class Messenger<T> {
	public static void AddListener (string eventType, Action<T> handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener (string eventType, Action<T> handler) { MessengerTable.Remove(eventType, handler); }

	public static void Broadcast (string eventType, T arg1, MessengerMode mode = MessengerMode.REQUIRE_LISTENER) {
		Action<T> handler = MessengerTable.Get<Action<T>>(eventType, mode);
		if (handler != null) handler(arg1);
	}
}

public static class Messenger<T, U> {
	public static void AddListener (string eventType, Action<T, U> handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener (string eventType, Action<T, U> handler) { MessengerTable.Remove(eventType, handler); }

	public static void Broadcast (string eventType, T arg1, U arg2, MessengerMode mode = MessengerMode.REQUIRE_LISTENER) {
		Action<T, U> handler = MessengerTable.Get<Action<T, U>>(eventType, mode);
		if (handler != null) handler(arg1, arg2);
	}
}
