/*
 * Reveals groups of mesh renderers gradually when something first enters this trigger: one
 * coroutine turns on the MeshRenderers under each listed object one at a time, pausing between
 * renderers and between objects.
 */
using UnityEngine;
using System.Collections;

public class PortalCullEnable : MonoBehaviour {
	
	public GameObject[] gameObjectsToEnable;
	public float delayBetweenObjects;
	public float delayBetweenRenderers;
	public Vector3 samplerOffset = Vector3.zero;
	
	private bool _done = false;
	
	void OnTriggerEnter (Collider other) {
		
		if(_done)
			return;
		// Set before the coroutine starts so that later trigger entries cannot start a second
		// reveal.
		_done = true;
		StartCoroutine(EnableObjects());
		
	}
	
	IEnumerator EnableObjects ()
	{
		foreach(GameObject obj in gameObjectsToEnable) {
			if(obj==null) {
				Debug.LogWarning("Missing object in " + name + " portal culler");
				continue;
			}
			
			MeshRenderer[] meshRends = obj.GetComponentsInChildren<MeshRenderer>();
			
			int iCount = meshRends.Length;
			for(int i=0;i<iCount;++i) {
				meshRends[i].enabled = true;
				yield return new WaitForSeconds(delayBetweenRenderers);
			}
			
			yield return new WaitForSeconds(delayBetweenObjects);
		}
	}
}
