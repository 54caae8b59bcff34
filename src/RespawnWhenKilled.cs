/*
 * After the first OnKilled, counts down DelayDeadTime seconds in Update, then spawns WhoToRespawn
 * through GameLogic once, only when there is no network view or this peer owns it. Later kills are
 * ignored.
 */
using UnityEngine;

[AddComponentMenu("Character/Respawn When Killed")]
public class RespawnWhenKilled : BaseScript
{
	public WhichCharacter WhoToRespawn;
	private bool _isKilled;
	private bool _isStartKilled;
	
	private bool _waitOnKill;
	private float _killCountDown;
	
	public float DelayDeadTime = 1;

	public void OnKilled()
	{
		if (!_isStartKilled)
		{
			_waitOnKill = true;
			_killCountDown = DelayDeadTime;
			
			_isStartKilled = true;
		}
	}
	
	public void Update()
	{
		if (_waitOnKill)
		{
			_killCountDown -= Time.deltaTime;
			
			if (_killCountDown <= 0)
			{
				if (this.networkView == null || this.networkView.isMine)
				{
					if (!_isKilled)
					{
						GameLogic.Current.SpawnCharacter(WhoToRespawn);
					}
				}
				
				_waitOnKill = false;
				_isKilled = true;
			}
		}
	}
}
