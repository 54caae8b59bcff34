/*
 * Provides a state-driven glow. On Start it loads a material from Resources, named from the chosen
 * GlowType plus "_round_glow". StateOn shows the renderer and plays the assigned clip, and
 * StateOff hides it.
 */
using UnityEngine;

public enum GlowType
{
	Blue,
	Green,
	Red
}

[AddComponentMenu("Image Effects/GlowController")]
public class GlowAction : StateChangeAction
{
	public GlowType Type;
	public AudioClip AudioClip;

	#region  Monobehaviors
	public override void Start()
	{
		base.Start();
		setGlowByType();
	}
	#endregion

	private void setGlowByType() {
		string resourceString = string.Empty;
		switch(Type){
		case GlowType.Blue:
			resourceString += "blue";
			break;
		case GlowType.Green:
			resourceString += "green";
			break;
		case GlowType.Red:
			resourceString += "red";
			break;
		}
		// For example, Green gives "green_round_glow".
		resourceString+="_round_glow";
		Material newMaterial = Resources.Load(resourceString) as Material;
		renderer.material = newMaterial;
	}

	public override void StateOn()
    {
        renderer.enabled = true;
		if (audio != null)
		{
			audio.clip = this.AudioClip;
			audio.Play();
		}
    }

    public override void StateOff()
    {
        renderer.enabled = false;
    }

}
