/*
 * Destroys its object once Update has run more than KillTime times, so KillTime counts frames, not
 * seconds.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Kill Self")]
public class KillSelf : BaseScript
{
	public int KillTime = 20;
	private int _killCount;
	
	private void Update ()
	{
		_killCount++;
		
		if(_killCount > KillTime)
		{
			Destroy(gameObject);
		}
	}
}
