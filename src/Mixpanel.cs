/*
 * The analytics client: sends named events with properties for the current DistinctID.
 */
using System.Collections.Generic;

public static class Mixpanel {
	public static string DistinctID;

	public static void SendEvent(string eventName) {
		SendEvent(eventName, null);
	}

	public static void SendEvent(string eventName, IDictionary<string, object> properties) {
	}
}
