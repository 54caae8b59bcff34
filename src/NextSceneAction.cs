using UnityEngine;

/// <summary>
/// Action that instructs the next scene to be loaded.
/// </summary>
[AddComponentMenu("Actions/Next Scene Action")]
public class NextSceneAction : EventAction
{
	public override void DoEvent()
	{
		// Instruct next scene to be loaded.
		GameLogic.Current.ReachCutScene(WhichCharacter.Sand);
        GameLogic.Current.ReachCutScene(WhichCharacter.Snow);
	}
}
