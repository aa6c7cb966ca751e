/*
 * Teleports the scene's VehicleEngine to the restart point's position and rotation when a
 * Player-layer collider enters this trigger, and does nothing if the restart point or the engine
 * is missing.
 */
using UnityEngine;

public class RestartTrigger : MonoBehaviour {
	
	public Transform _restartPoint;
	
	void OnTriggerEnter(Collider other) {
		
		if(other.gameObject.layer != LayerMask.NameToLayer("Player"))
			return;
		
		if(_restartPoint==null)
			return;
		
		VehicleEngine engine = FindObjectOfType(typeof(VehicleEngine)) as VehicleEngine;
		
		if(engine==null)
			return;
		
		engine.transform.position = _restartPoint.transform.position;
		engine.transform.rotation = _restartPoint.transform.rotation;
	}
}
