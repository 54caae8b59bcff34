/*
 * Lights and puts out a torch by switching the fire light, the fire effect and a texture animation
 * found among its children. A clip plays only when the torch lights.
 */
using UnityEngine;

public class TorchAction : StateChangeAction {
	public AudioClip TorchLightUp;
	
	private FireLightControl _light;
	private TextureAnimation _texAnim;
	private FirePlay _fire;
	
	public override void Start() {
		// Any of the three children may be missing, and every use below checks for null.
		_light = GetComponentInChildren<FireLightControl>();
		_texAnim = GetComponentInChildren<TextureAnimation>();
		_fire = GetComponentInChildren<FirePlay>();
		
		base.Start();
	}
	
	public override void StateOn() {
		if (_light != null) {
			_light.StartFire();
		}
		if (_fire != null) {
			_fire.StartFire();
		}
		if (_texAnim != null) {
			_texAnim.enabled = true;
			_texAnim.renderer.enabled = true;
		}
		// The clip plays only if the object has an AudioSource and TorchLightUp is set.
		if (audio != null && TorchLightUp != null) {
			audio.clip = TorchLightUp;
			audio.Play();
		}
	}
	
	public override void StateOff() {
		if (_light != null) {
			_light.StopFire();
		}
		if (_fire != null) {
			_fire.StopFire();
		}
		if (_texAnim != null) {
			_texAnim.enabled = false;
			_texAnim.renderer.enabled = false;
		}
	}
}
