/*
 * Shows its object's renderers only to one character: they are on while the local character is
 * ShowToWho, or while a VisibilityAction reveals them to both.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Visibility Controller")]
public class VisibilityController : BaseScript {
	public WhichCharacter ShowToWho = WhichCharacter.None;

	private bool _tempReveal = false;

	public void SetTempReveal(bool reveal) {
		_tempReveal = reveal;
		UpdateVisibility();
	}

	public void Update() {
		UpdateVisibility();
	}

	private void UpdateVisibility() {
		bool visible = _tempReveal || (GameLogic.Current != null && GameLogic.Current.GetLocalCharacter() == ShowToWho);
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.enabled = visible;
		}
	}
}
