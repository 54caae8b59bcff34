/*
 * Marks a platform on which, while enabled, CharacterGUI makes the zoom button blink.
 */
using UnityEngine;

[AddComponentMenu("Gui/Zoom Blink")]
public class ZoomBlink : BaseScript {
}
