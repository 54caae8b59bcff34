/*
 * Marks a target point for characters and keeps a static registry of every enabled attractor, so
 * other code can read AllAttractors without searching the scene. Instances are added in OnEnable
 * and removed in OnDisable. The gizmos draw the attraction box, extending HorizontalRange and
 * VerticalRange from the center in each direction. They also draw a box 2×CloseEnoughDist wide at
 * the target, which is shifted by TargetOffset along x.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

//Telegraphs a "target" for the character to reach.
//One of the exceptions to the BaseScript rule of being stateless.
[AddComponentMenu("World Objects/Character Attractor")]
public class CharacterAttractor : BaseScript {

	public float TargetOffset = 0.0f;

	public bool OverridePlayerInput;

	public float HorizontalRange = 2.5f;
	public float VerticalRange = 2.5f;
	public float CloseEnoughDist = 0.2f;

	#region Static Accessors
	
	/// <summary>
	/// Shared by all instances; an attractor is listed only while it is enabled.
	/// </summary>
	private static readonly List<CharacterAttractor> _allAttractors = new List<CharacterAttractor>();
	public static ReadOnlyCollection<CharacterAttractor> AllAttractors
	{
		// AsReadOnly wraps the live list rather than copying it, so callers see later enables and
		// disables.
		get { return _allAttractors.AsReadOnly(); }
	}
	
	#endregion

	#region Monobehaviors

    public void OnEnable()
	{
		_allAttractors.Add(this);
	}

	public void OnDisable()
	{
		_allAttractors.Remove(this);
	}

    public void OnDrawGizmos() {
        Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
        Gizmos.DrawWireCube(transform.position, new Vector3(HorizontalRange * 2.0f, VerticalRange * 2.0f));

        Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.25f);
        Gizmos.DrawCube(transform.position, new Vector3(HorizontalRange * 2.0f, VerticalRange * 2.0f));
		
		Vector3 targetPosition = transform.position + new Vector3(TargetOffset, 0.0f, 0.0f);
		Gizmos.DrawCube(targetPosition, new Vector3(CloseEnoughDist * 2.0f, VerticalRange * 2.0f));
    }

    #endregion
}
