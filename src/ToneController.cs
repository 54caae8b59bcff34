/*
 * While the right mouse button is held, plays the clip with volume from the mouse movement since
 * the previous update and pitch from the vertical distance to where the press began; the press's
 * first update only records the start, and releasing stops the sound.
 */
using UnityEngine;

[AddComponentMenu("Character/Tone Controller")]
public class ToneController : BaseScript
{
	public AudioSource AudioSource;
	
	public float MouseSpeedVolumeFactor = 0.03f;
	public float MouseYPitchFactor = 0.01f;
	
	private Vector2? _lastMousePos;
	private Vector2 _mouseStartPos;
	
	public void Update()
	{
		if (AudioSource == null)
			return;
		
		if (Input.GetMouseButton(1))
		{
			Vector2 mousePos = Input.mousePosition;
			
			if (_lastMousePos != null)
			{
				AudioSource.volume = (mousePos - _lastMousePos.Value).magnitude * MouseSpeedVolumeFactor;
			
				if (mousePos.y > _mouseStartPos.y)
				{
					AudioSource.pitch = (mousePos.y - _mouseStartPos.y) * MouseYPitchFactor + 1;
				}
				else
				{
					// Below the start, pitch is a reciprocal: 100 pixels down with factor 0.01
					// gives 0.5, against 2 for 100 pixels up.
					AudioSource.pitch = 1 / ((_mouseStartPos.y - mousePos.y) * MouseYPitchFactor + 1);
				}
				
				if (!AudioSource.isPlaying)
				{
					AudioSource.Play();
				}
			}
			else
			{
				_mouseStartPos = mousePos;
			}
			
			_lastMousePos = mousePos;
		}
		else
		{
			if (AudioSource.isPlaying)
			{
				AudioSource.Stop();
			}
			
			_lastMousePos = null;
		}
	}
}
