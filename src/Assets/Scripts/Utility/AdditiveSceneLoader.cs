using UnityEngine;
using System.Collections;

/// <summary>
/// Utility to load a scene additively, intended for controlling this through an event.
/// </summary>
public class AdditiveSceneLoader : MonoBehaviour {
	public string levelName;			//name of scene to load
	public SignalSender onLoadComplete;
	
	void OnSignal () {
		StartCoroutine(LoadLevel());
	}
	
	IEnumerator LoadLevel () {
		//Ensure background loading level is applied
		Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
		
		AsyncOperation levelLoader = Application.LoadLevelAdditiveAsync(levelName);
		
		//Load the scene
		yield return levelLoader;
		
		// Listeners are signalled only after the additive load completes; each OnSignal starts a
		// separate load.
		onLoadComplete.SendSignals(this);
	}
}
