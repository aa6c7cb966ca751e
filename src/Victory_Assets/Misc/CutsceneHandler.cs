/*
 * Forwards a cutscene's completion to the DuelController assigned at run time. If none is set, it
 * logs a warning naming the cutscene without its (Clone) suffix.
 */
using UnityEngine;

public class CutsceneHandler : MonoBehaviour {
	
	[System.NonSerialized]
	public DuelController duelController;
	
	//called when the cutscene has completed
	public void OnCutsceneComplete()
	{
		if(duelController != null)
			duelController.OnCutSceneComplete();
		else
			Debug.LogWarning("DuelController has not been set by the time cutscene [" + gameObject.name.Replace("(Clone)", string.Empty) + "] finished. Cannot continue sequence.");
	}
}
