/*
 * On its first trigger activation, starts the chosen character's camera fade-in. After
 * CutScenePause seconds it reports the cut scene to GameLogic.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Cut Scene")]
public class CutScene : CollisionTrigger {

	public WhichCharacter WhoseCut;
	private bool _enterCut = false;
	
	public float CutScenePause = 2.0f;
	private float _timer = 0.0f;

    #region Monobehaviors

    public override void StartGameTriggerActions()
	{		
		base.StartGameTriggerActions();
		// _enterCut stops repeated activations from restarting the fade.
		if (!_enterCut) {
			_enterCut = true;
			CameraLogic cameraLogic = CameraLogic.GetCamera(WhoseCut);
			cameraLogic.StartCutSceneAlphaIn();
		}
	}


	public void Update()
	{
		if (_enterCut) 
		{
			_timer += Time.deltaTime;
			// For example, with a 2 s pause at 60 fps the report first comes about 121 frames
			// after activation.
			if(_timer > CutScenePause)
			{
				GameLogic.Current.ReachCutScene(WhoseCut);
			}
		}
	}

	public void OnDrawGizmos()
	{
		// show where the cutscenes are in the editor
		Gizmos.DrawIcon(transform.position, "CutScene.png");
	}

    #endregion
}
