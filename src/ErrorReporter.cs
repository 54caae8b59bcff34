using UnityEngine;

[AddComponentMenu("Miscellaneous/Error Reporter")]
public class ErrorReporter : MonoBehaviour {
	
	public void Awake() {
		// Make sure it sticks around
		DontDestroyOnLoad(this);
		
		// Hook up the HandleLog function
		Application.RegisterLogCallback(new Application.LogCallback(HandleLog));
	}
	
	private static void HandleLog(string logString, string stackTrace, LogType type) {
	}
}
