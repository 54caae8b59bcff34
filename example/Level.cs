// The playable level, built from code as a designer would place it.
using UnityEngine;

public static partial class Scenes
{
	public static void BuildLevel() {
		MainCamera();
	}
}
