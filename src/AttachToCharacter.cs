/*
 * Each frame, parents this object under the chosen character's transform once that character
 * exists, then forces the configured local position, rotation and scale.
 */
using UnityEngine;

[AddComponentMenu("Miscellaneous/Attach To Character")]
public class AttachToCharacter : BaseScript {

	public WhichCharacter ParentCharacter;
	public Vector3 LocalPosition = Vector3.zero;
	public Vector3 LocalRotation = Vector3.zero;
	public Vector3 LocalScale = Vector3.one;
	
	public void Update() {
		CharacterLogic parentCharacterLogic = CharacterLogic.GetCharacter(ParentCharacter);
		// The parent is reassigned only when it differs.
		if (parentCharacterLogic && transform.parent != parentCharacterLogic.transform) {
			transform.parent = parentCharacterLogic.transform;
		}
		
		transform.localPosition = LocalPosition;
		transform.localEulerAngles = LocalRotation;
		transform.localScale = LocalScale;
	}	
}
