using UnityEngine;

/// <summary>
/// Turns on/off the character input, allowing a player to control a character.
/// </summary>
[AddComponentMenu("Actions/Character Input Enable Action")]
public class CharacterInputEnableAction : StateChangeAction
{
	public WhichCharacter CharacterToEnable;
	
	public void Update()
	{
		// Find character
		CharacterLogic character = CharacterLogic.GetCharacter(CharacterToEnable);
		if(character != null)
		{
			// Find input script
			CharacterInput input = character.GetComponent<CharacterInput>();
			if(input != null)
			{
				input.enabled = CurrentState;
			}
		}
	}
}
