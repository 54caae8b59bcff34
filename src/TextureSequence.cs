using UnityEngine;

//scriptable object that holds a list of textures and plays them back in order, looping.
//designed to be shaerd across all animated textures.
public class TextureSequence : ScriptableObject {
	public Texture[] Textures;
	public float Interval = 1.0f;

	public float TimeLength
	{
		get { return Textures.Length * Interval; }
	}
	public Texture GetTextureAtTime(float time)
	{
		if(Textures != null && Interval != 0)
		{
			int index = (int)Mathf.Repeat(time / Interval, Textures.Length);
			return Textures[index];
		}
		return null;
	}

	public Texture GetNextTextureAtTime(float time)
	{
		if(Textures != null && Interval != 0)
		{
			int index = (int)Mathf.Repeat((time / Interval) + 1, Textures.Length);
			return Textures[index];
		}
		return null;
	}

	public float GetInterpolateFactor(float time)
	{
		if(Interval != 0)
		{
			return (time % Interval) / Interval;
		}

		return 0.0f;
	}
}
