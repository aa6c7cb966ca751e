/*
 * Trigger at the start line: an entering collider's own rigidbody, or the first one found on its
 * parents, has its start time registered with BaseCheckpointManager when it is in vehicles.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseStartTimeCollider : MonoBehaviour
{
	public List<Rigidbody> vehicles;
	protected Collider _collider;

	protected void Awake ()
	{
		_Awake ();
	}

	protected void _Awake ()
	{
		_collider = gameObject.collider;
	}

	public void OnTriggerEnter (Collider other)
	{
		_OnTriggerEnter (other);
	}

	public void _OnTriggerEnter (Collider other)
	{ 
		Rigidbody vehicle = other.rigidbody;
		// The loop walks up the parents until it finds a rigidbody or reaches the root.
		for (Transform parent = other.transform.parent; vehicle == null && parent != null; vehicle = parent.rigidbody, parent = parent.parent)
			;
		if (_collider != null && vehicles != null && vehicles.Contains(vehicle)) {
			BaseCheckpointManager.instance.RegisterStartOfRace (vehicle, Time.fixedTime);
		}
	}
}
