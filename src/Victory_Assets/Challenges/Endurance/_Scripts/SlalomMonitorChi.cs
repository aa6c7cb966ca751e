/*
 * Sends OnCollectedChi up this object's hierarchy and plays an award sound when a Player-layer
 * collider enters this trigger.
 */
using UnityEngine;
public class SlalomMonitorChi : MonoBehaviour {
	
	void OnTriggerEnter (Collider other) {
		if(other.gameObject.layer != LayerMask.NameToLayer("Player"))
			return;
		
		SendMessageUpwards("OnCollectedChi", null,  SendMessageOptions.DontRequireReceiver);
		if(SoundManager.Instance != null) 
			SoundManager.Instance.PlayOneShot3DSound("Menu_Award", transform.position, true);
	}
}
