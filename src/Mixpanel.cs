/*
 * The analytics client: sends named events with properties for the current DistinctID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class Mixpanel {
	// The project's token (a placeholder, like the Twitter keys in AutomatchScreen).
	public static string Token = "YOUR_MIXPANEL_TOKEN";
	public static string DistinctID;

	private const string TrackURL = "https://api.mixpanel.com/track/?data=";

	public static void SendEvent(string eventName) {
		SendEvent(eventName, null);
	}

	public static void SendEvent(string eventName, IDictionary<string, object> properties) {
		Dictionary<string, object> props = new Dictionary<string, object>();
		if(properties != null) {
			foreach(KeyValuePair<string, object> property in properties) {
				props[property.Key] = property.Value;
			}
		}
		props["token"] = Token;
		props["distinct_id"] = DistinctID;
		props["time"] = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["event"] = eventName;
		data["properties"] = props;
		string json = JsonSerializer.Serialize(data);
		
		// The tracking API takes the event as base64 JSON in the query; nobody waits for the answer.
		new WWW(TrackURL + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(json))));
	}
}
