/*
 * Mirrors a keyboard key onto trigger actions: pressing the key starts them and releasing it stops
 * them.
 */
using UnityEngine;

[AddComponentMenu("Triggers/Key Trigger")]
public class KeyTrigger : BaseTrigger
{
	public KeyCode Key;

	private bool _keyWasDown;

	#region Monobehaviors

	public void Update()
	{
		bool keyDown = Input.GetKey(Key);
		if(keyDown && !_keyWasDown)
		{
			StartGameTriggerActions();
		}
		else if(!keyDown && _keyWasDown)
		{
			StopGameTriggerActions();
		}
		// The state is stored every frame, so holding the key doesn't fire again.
		_keyWasDown = keyDown;
	}

	#endregion
}
