/*
 * Carries one public flag, true by default, that selects easy jump mode; the component has no
 * behaviour of its own and only stores the setting.
 */
using UnityEngine;

/// <summary>
/// This script toggles the special jump mode on or off. There are two special modes:
/// 1) Easy Jump Mode Enabled: Holding down the jump button will fire repeated jumps, allow for easy climbing
/// 2) Easy Jump Mode Disabled (hard mode): Repeated jump inputs will not fire repeated jumps: Only one jump per button down event.
/// </summary>
[AddComponentMenu("Miscellaneous/Special Jump Mode")]
public class SpecialJumpMode : MonoBehaviour
{
    public bool EasyJumpEnable = true;
}
