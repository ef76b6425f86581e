/*
 * Delegate types, and helpers that raise an event only when it has subscribers, because a delegate
 * with no subscribers is null.
 */
using UnityEngine;

public class EventManager : MonoBehaviour {
	public delegate void eventHandler();
	public delegate void eventHandlerWithOneArg(int _value);

	public static void EventTrigger(eventHandler _event) {
		if(_event != null) {
			_event();
		}
	}

	public static void EventTrigger(eventHandlerWithOneArg _event, int _value) {
		if(_event != null) {
			_event(_value);
		}
	}
}
