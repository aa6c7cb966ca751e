/*
 * Creates one DuelController from the prefab at start, parented here at the local origin with this
 * object's rotation; it does nothing if no prefab is set.
 */
using UnityEngine;

public class DuelControllerSpawner : MonoBehaviour 
{
	public GameObject 	duelControllerPrefab;

	void Start()
	{
		if (duelControllerPrefab != null)
		{
			GameObject dcGo					= Instantiate(duelControllerPrefab) as GameObject;
			dcGo.transform.parent			= transform;
			dcGo.transform.localPosition	= Vector3.zero;
			dcGo.transform.rotation			= transform.rotation;
		}
	}
}
