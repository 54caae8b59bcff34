using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Miscellaneous/Error Reporter")]
public class ErrorReporter : MonoBehaviour {
	
	public void Awake() {
		// Make sure it sticks around
		DontDestroyOnLoad(this);
		
		// Hook up the HandleLog function
		Application.RegisterLogCallback(new Application.LogCallback(HandleLog));
	}
	
	private static void HandleLog(string logString, string stackTrace, LogType type) {
		// Report errors and exceptions through analytics
		if (type == LogType.Error || type == LogType.Exception) {
			Mixpanel.SendEvent("error", new Dictionary<string, object>{
				{ "message", logString },
				{ "stack_trace", stackTrace },
				{ "log_type", type.ToString() }
			});
		}
	}
}
