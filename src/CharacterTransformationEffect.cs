/*
 * Turns the emitter on only while the game enables the effect, this is the remote character, and
 * the local camera's split factor lies strictly between 0 and 1.
 */
using UnityEngine;

[AddComponentMenu("Character/Character Transformation Effect")]
public class CharacterTransformationEffect : BaseScript
{
	public ParticleEmitter Emitter;

	private CharacterLogic _character;
	private ScreenRectAction _screenRectAction;

	public void Awake()
	{
		_character = GetComponent<CharacterLogic>();
		// A local camera with a ScreenRectAction must exist when this component wakes.
		_screenRectAction = CameraLogic.LocalCamera.GetComponent<ScreenRectAction>();
	}

	public void Update()
	{
		Emitter.emit = GameLogic.Current.EnableCharacterTransformationEffect
			&& (_character == CharacterLogic.RemoteCharacter)
			&& (_screenRectAction.SplitFactor > 0 && _screenRectAction.SplitFactor < 1);
	}
}
