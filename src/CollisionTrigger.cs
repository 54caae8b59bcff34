/*
 * Runs its Actions while at least one matching object is touching or inside this collider. Trigger
 * and collision enters and exits share one counter: the first match starts the actions and the
 * last one to leave stops them. A match needs the object's layer to pass LayerMask and, when
 * SpecificObjectsOnly has entries, the object to be one of them.
 */
using System;
using UnityEngine;

/// <summary>
/// Triggers that respond to physical collision.
/// </summary>
[RequireComponent(typeof(Collider))]
[AddComponentMenu("Triggers/Collision Trigger")]
public class CollisionTrigger : BaseTrigger {
	/// <summary>
	/// The different layers this object triggers for.
	/// </summary>
	public LayerMask LayerMask = -1;

	/// <summary>
	/// The different gameobjects this object triggers for, regardless of the layer.
	/// </summary>
	public GameObject[] SpecificObjectsOnly;
	
	/// <summary>
	/// Number of matching objects currently in contact; two overlapping objects give 2, and actions
	/// stop only when it drops back to 0.
	/// </summary>
	int _curCollisions;
	
	public virtual void OnTriggerEnter(Collider other) {
		if (CheckTriggerMatch(other.gameObject)) {
			_curCollisions++;
			if (_curCollisions == 1) {
				StartGameTriggerActions();
			}	
		}
	}

	public virtual void OnTriggerExit(Collider other) {
		if (CheckTriggerMatch(other.gameObject)) {
			_curCollisions--;
			if (_curCollisions == 0) {
				StopGameTriggerActions();
			}	
		}
	}

	public virtual void OnCollisionEnter(Collision info) {
		if (CheckTriggerMatch(info.gameObject)) {
			_curCollisions++;
			if (_curCollisions == 1) {
				StartGameTriggerActions();
			}	
		}
	}
	
	public virtual void OnCollisionExit(Collision info) {
		if (CheckTriggerMatch(info.gameObject)) {
			_curCollisions--;
			if (_curCollisions == 0) {
				StopGameTriggerActions();
			}	
		}
	}

	/// <summary>
	/// True if script should trigger for gameobject.
	/// </summary>
	protected bool CheckTriggerMatch(GameObject obj) {
		if (!CheckLayerMask(obj.layer, LayerMask)) {
			return false;
		}
		// A null or empty list adds no restriction beyond the layer test.
		if (SpecificObjectsOnly != null && SpecificObjectsOnly.Length > 0
			&& Array.IndexOf(SpecificObjectsOnly, obj) < 0) {
			return false;
		}
		return true;
	}
}
