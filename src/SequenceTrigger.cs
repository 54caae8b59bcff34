/*
 * Steps through groups of actions over time. StartSequence launches a coroutine that calls Update
 * to fire the group at CurFrame, waits that group's TimeToNext, then advances. Update fires only
 * when CurFrame differs from _prevFrame, so setting CurFrame from outside also fires a group.
 * _running and _stopping coordinate with the coroutine, which ends after the last group unless
 * Loop wraps the index by modulo.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

//Fires off a sequence of actions.
//Each action is fired on game trigger enter, after TimeToNext pauses
[AddComponentMenu("Triggers/Sequence Trigger")]
public class SequenceTrigger : Trigger
{

	[System.Serializable]
	public class SequencedAction
	{
		public Action[] Actions;
		public float TimeToNext;
	}

	public SequencedAction[] Sequence;

	public bool StartAutomatically;
	public bool Loop;
	public bool StopAfterEach;

	public enum SequenceMode
	{
		EnterWaitExit,
		EnterExitWait
	}

	public SequenceMode Mode;

	/// <summary>
	/// With Loop set this counts up without bound. Modulo maps it to an entry: with 3 entries,
	/// CurFrame 7 runs entry 1.
	/// </summary>
	public int CurFrame;

	/// <summary>
	/// -1 means nothing has been entered yet, so the first group has nothing to exit.
	/// </summary>
	private int _prevFrame = -1;
	private bool _running;
	private bool _stopping;
	
	#region Monobehaviors
	
	public void Start()
	{
		if(StartAutomatically)
		{
			StartSequence();
		}
	}

	public void Update()
	{
		if(Sequence != null && (Loop || CurFrame < Sequence.Length) && CurFrame != _prevFrame)
		{
			//trigger exit
			if(Mode == SequenceMode.EnterWaitExit && _prevFrame >= 0)
			{
				// The stored raw index is reduced by modulo because it can exceed the length when
				// looping.
				ExitActions(_prevFrame % Sequence.Length);
			}

			int actualFrame = CurFrame % Sequence.Length;

			//trigger enter
			EnterActions(actualFrame);

			//trigger exit if necessary
			if(Mode == SequenceMode.EnterExitWait)
			{
				ExitActions(actualFrame);
			}

			_prevFrame = CurFrame;
		}
	}

	public void OnDrawGizmosSelected()
	{
		//draw a line from this trigger to its actions
		if(Sequence != null)
		{
			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			foreach(SequencedAction sa in Sequence)
			{
				if(sa != null && sa.Actions != null)
				{
					foreach(Action a in sa.Actions)
					{
						if(a != null)
						{
							Gizmos.DrawLine(transform.position, a.transform.position);
						}
					}
				}
			}
		}
	}

	#endregion

	public bool IsRunning
	{
		get { return _running; }
	}

	public void StartSequence()
	{
		if(!_running)
		{
			//looping is done in SequenceCO
			if(!Loop && CurFrame >= Sequence.Length)
			{
				CurFrame = 0;
			}

			if(CurFrame < 0)
			{
				CurFrame = 0;
			}

			_running = true;
			_stopping = false;
			StartCoroutine(SequenceCO());
		}
	}

	public void StopSequence()
	{
		if(_running)
		{
			// This only sets a flag that the coroutine checks before its next step. A wait in
			// progress still finishes, and the current group stays entered.
			_stopping = true;
		}
	}

	public override bool ReferencesAction (Action action)
	{
		return Sequence != null && Sequence.Where(sa => sa != null && sa.Actions != null)
			.Any(sa => sa.Actions.Any(a => (a == action)));
	}

	private IEnumerator SequenceCO()
	{
		if(Sequence != null)
		{
			while((CurFrame < Sequence.Length || Loop) && (!_stopping))
			{
				// A direct call fires the group on this step. _prevFrame then stops the engine's
				// own Update from firing it again.
				Update();
				SequencedAction sa = Sequence[CurFrame % Sequence.Length];
				// A zero or negative TimeToNext advances without yielding, so consecutive groups
				// like that fire in the same frame.
				if(sa != null && sa.TimeToNext > 0)
				{
					yield return new WaitForSeconds(sa.TimeToNext);
				}

				if(StopAfterEach)
				{
					// CurFrame still advances afterwards, so the next StartSequence continues with
					// the following group.
					_stopping = true;
				}

				CurFrame++;
			}
		}

		// Clearing these flags lets StartSequence launch a new coroutine.
		_stopping = false;
		_running = false;
	}

	private void EnterActions(int frame)
	{
		if(Sequence != null && frame >= 0 && frame < Sequence.Length)
		{	
			EnterActions(Sequence[frame].Actions);
		}
	}

	private void EnterActions(IEnumerable<Action> actions)
	{
		if(actions != null)
		{
			foreach(Action a in actions)
			{
				if(a != null)
				{
					a.OnGameTriggerEnter(this);
				}
			}
		}
	}

	private void ExitActions(int frame)
	{
		if(Sequence != null && frame >= 0 && frame < Sequence.Length)
		{
			ExitActions(Sequence[frame].Actions);
		}
	}

	private void ExitActions(IEnumerable<Action> actions)
	{
		if(actions != null)
		{
			foreach(Action a in actions)
			{
				if(a != null)
				{
					a.OnGameTriggerExit(this);
				}
			}
		}
	}
}
