/*
 * Turns a temporary reveal on the attached VisibilityController on or off with the action's state.
 */
using UnityEngine;

[AddComponentMenu("Actions/Visibility Action")]
[RequireComponent(typeof(VisibilityController))]
public class VisibilityAction : StateChangeAction {
	public bool SetSnowVisibility = true;
	public bool SetSandVisibility = true;
	
	public override void StateOn() {
		VisibilityController controller = GetComponent<VisibilityController>();
		// A reveal happens when the flag for the character other than ShowToWho is set. For
		// example, ShowToWho Sand with SetSnowVisibility true gives true, while ShowToWho Snow
		// needs SetSandVisibility.
		bool tempReveal = (SetSnowVisibility && controller.ShowToWho == WhichCharacter.Sand)
			|| (SetSandVisibility && controller.ShowToWho == WhichCharacter.Snow);
		
		controller.SetTempReveal(tempReveal);
	}
	
	public override void StateOff() {
		VisibilityController controller = GetComponent<VisibilityController>();		
		controller.SetTempReveal(false);
	}
}
