/*
 * Marks a region where a camera placement applies. While enabled, each view sits in a shared
 * static list that CameraLogic reads. The raw weight is 1 within InnerRadius of the view's own
 * transform and falls to 0 at OuterRadius. It is then passed through Mathfx.Hermite and scaled by
 * WeightFactor. Views with nonzero weight blend their CameraPosition into the camera and apply
 * their flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

[AddComponentMenu("Camera/Camera View")]
public class CameraView : BaseScript {
	public Transform CameraPosition;
	
	public float InnerRadius;
	public float OuterRadius;
	
	public bool IsZoomed;
	public bool DisableCharacterZoom;
	public bool DisableEmotionButtons;
	public bool DisableGestureIcons;
	public bool DisableHeadPoint;
	public bool EnableHeadBlink;
	
	public float WeightFactor = 1f;
	
	static private readonly List<CameraView> _allCameraViews = new List<CameraView>();
	static public ReadOnlyCollection<CameraView> AllCameraViews {
		get { return _allCameraViews.AsReadOnly(); }
	}
	
	public void OnEnable() {
		_allCameraViews.Add(this);
	}
	public void OnDisable() {
		_allCameraViews.Remove(this);
	}
	
	public void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "camera view.png");
	}
	
	/// <summary>
	/// The spheres are drawn in local space, so they match the distances the weighting measures.
	/// </summary>
	public void OnDrawGizmosSelected() {
		Gizmos.matrix = transform.localToWorldMatrix;
		
		Gizmos.color = new Color(1f, 1f, 1f, .4f);
		Gizmos.DrawSphere(Vector3.zero, InnerRadius);
		
		Gizmos.color = new Color(1f, 1f, 1f, .2f);
		Gizmos.DrawSphere(Vector3.zero, OuterRadius);
	}
	public float GetPositionWeight(Vector3 pos) {
		if (CameraPosition == null) {
			return 0f;
		}
		
		// The distance is measured in this transform's local space, so the transform's scale
		// changes the effective radii.
		pos = transform.InverseTransformPoint(pos);
		float dist = pos.magnitude;
		// With InnerRadius 2, OuterRadius 6 and a distance of 3: (3-2)/4 = 0.25, and 1 - 0.25
		// gives 0.75 before the Hermite step. Distances at or inside 2 give 1, and distances at or
		// beyond 6 give 0.
		float weight = (dist - InnerRadius) / (OuterRadius - InnerRadius);
		weight = Mathf.Min(1f, Mathf.Max(0f, 1f - weight));
		
		return Mathfx.Hermite(0f, 1f, weight) * WeightFactor;
	}
	
	/// <summary>
	/// Applies the same inner-radius test using squared lengths; a point exactly on InnerRadius
	/// counts as inside.
	/// </summary>
	public bool IsMaxWeight(Vector3 pos) {
		if (CameraPosition == null) {
			return false;
		}
		
		pos = transform.InverseTransformPoint(pos);
		float distSqr = pos.sqrMagnitude;
		return distSqr <= InnerRadius * InnerRadius;
	}
}
