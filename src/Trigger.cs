/*
 * Base class for triggers that keeps a static list of enabled triggers. Each subclass must report
 * whether it references a given action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public abstract class Trigger : BaseScript
{
	private static readonly List<Trigger> _allTriggers = new List<Trigger>();
	public static ReadOnlyCollection<Trigger> AllTriggers
	{
		get { return _allTriggers.AsReadOnly(); }
	}

	/// <summary>
	/// This is virtual, so overrides must call base or the trigger drops out of AllTriggers.
	/// </summary>
	public virtual void OnEnable()
	{
		_allTriggers.Add(this);
	}

	public virtual void OnDisable()
	{
		_allTriggers.Remove(this);
	}

	public abstract bool ReferencesAction(Action action);
}
