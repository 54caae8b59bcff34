/*
 * Draws a spinning icon while a level is loading or, when CheckCharactersSpawned is set, until
 * both static loaded flags are true. Awake resets both flags to false.
 */
using System;
using UnityEngine;

[AddComponentMenu("Gui/Loading Icon")]
public class LoadingIcon : MonoBehaviour {

	public Texture2D Icon;
	public Vector2 IconSize = new Vector2(.1f, .1f);
	public Vector2 IconPos = new Vector2(.5f, .5f);
	public float RotateSpeed = 360;
	public bool CheckCharactersSpawned = true;
	
	[NonSerialized]
	public static bool LoadedSandPlayer;
	
	[NonSerialized]
	public static bool LoadedSnowPlayer;

	public void Awake() {
		LoadedSandPlayer = false;
		LoadedSnowPlayer = false;
	}

	public void OnGUI() {
		GUI.depth = 0;
		
		bool isLoading = 
			NetworkLevelLoader.Instance.IsLoadingLevel ||
			(CheckCharactersSpawned && !(LoadedSandPlayer && LoadedSnowPlayer));
				
		if (!isLoading) {
			return;
		}
		
		// Both dimensions scale with screen width, so the icon stays square; 0.1 on an
		// 800-pixel-wide screen gives 80x80.
		Vector2 size = new Vector2(IconSize.x * Screen.width, IconSize.y * Screen.width);
		Vector2 position = new Vector2(IconPos.x * Screen.width, IconPos.y * Screen.height);
		float rotate = Time.time * RotateSpeed;
		Rect rect = new Rect(position.x - (size.x / 2), position.y - (size.y / 2), size.x, size.y);

		GUIUtility.RotateAroundPivot(rotate, position);
		GUI.DrawTexture(rect, Icon);
		// Undoing the rotation leaves GUI drawn later unrotated.
		GUIUtility.RotateAroundPivot(-rotate, position);
	}
}
