// Stand-in for the engine's Standard Assets script ImageEffectBase (the base of image effects):
// only the material that the effects use.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	Material _material;
	protected Material material { get { if (_material == null) _material = new Material(GetType().Name); return _material; } }
}
