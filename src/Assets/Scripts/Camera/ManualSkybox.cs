using UnityEngine;

/// <summary>
/// Follows the main camera's position every frame, so the sky never appears to move.
/// </summary>
public class ManualSkybox : MonoBehaviour {

	public static ManualSkybox Instance;
	// Use this for initialization
	void Awake () {
		// The last instance to wake becomes Instance.
		Instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	
		if ( Camera.main != null )
		{
			transform.position = Camera.main.transform.position;
		}

	}
}
