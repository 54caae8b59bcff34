/*
 * While the state is on, forces the chosen character's puppeteer to point or look at a world
 * target each frame. GetWorldTargetLoc turns TargetType and its matching field into that position,
 * and the editor gizmo draws a line to it.
 */
using UnityEngine;

[AddComponentMenu("Actions/Puppet Action")]
public class PuppetAction : StateChangeAction
{
	public enum PuppetTargetType
	{
		CharacterOffset,
		ActionOffset,
		Point,
		Transform,
	}
	
	public enum PuppetMode
	{
		Point,
		Look,
	}
	
	public WhichCharacter Character;
	public Vector3 CharacterOffset;
	public Vector3 ActionOffset;
	public Vector3 Point;
	public Transform Transform;
	
	public PuppetMode PointOrLook = PuppetMode.Point;
	public PuppetTargetType TargetType = PuppetTargetType.ActionOffset;
	
	// Update is called once per frame
	public void Update ()
	{
		if(!CurrentState)
		{
			return;
		}
		
		CharacterLogic character = CharacterLogic.GetCharacter(Character);
		
		if(character == null)
		{
			return;
		}
		
		// Searched on the character and its children; if none is found, this frame is skipped.
		Puppeteer puppeteer = character.GetComponentInChildren<Puppeteer>();
		if(puppeteer == null)
		{
			return;
		}
		
		switch(PointOrLook)
		{
		case PuppetMode.Point:
			puppeteer.ForcePoint(GetWorldTargetLoc());
			break;
		case PuppetMode.Look:
			puppeteer.ForceLook(GetWorldTargetLoc());
			break;	
		}
	}
		
	public override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(transform.position, GetWorldTargetLoc());
	}
	
	Vector3 GetWorldTargetLoc()
	{
		switch(TargetType)
		{
		case PuppetTargetType.CharacterOffset:
			CharacterLogic character = CharacterLogic.GetCharacter(Character);
			if(character != null)
			{
				// For example, a character at (2,0,0) with offset (0,1,0) gives (2,1,0).
				return character.transform.position + CharacterOffset;
			}
			// Without the character, the offset is applied to this action's position instead.
			return transform.position + CharacterOffset;
		case PuppetTargetType.ActionOffset:
			return transform.position + ActionOffset;
		case PuppetTargetType.Point:
			// Point is used directly as a world position.
			return Point;
		case PuppetTargetType.Transform:
			if(Transform != null)
			{
				return Transform.position;
			}
			return transform.position;
		default:
			return transform.position;
		}
	}
}
