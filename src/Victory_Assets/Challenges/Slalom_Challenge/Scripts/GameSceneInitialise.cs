/*
 * Initialise sets the title save key and initialises any FlowLoader. It then registers the GUI
 * layout for location changes, sets the flow's start location, and targets 30 frames per second.
 */
using UnityEngine;

public class GameSceneInitialise : MonoBehaviour
{
public void Initialise()
{
	Debug.Log("Setting title save key to " + _titleSaveKey);
	SaveDataFacade.TITLE_SAVE_KEY = _titleSaveKey; 
			
	FlowLoader flow = GetComponent<FlowLoader>();
	if(flow != null)
	{			
		flow.Initialise();
	}
		
	Facades<FlowFacade>.Instance.AddLocationChangeTarget(Facades<GUILayoutFacade>.Instance);		
		
   	if(flow != null)
	{			
		flow.SetStartLocation();
	}
	
	Application.targetFrameRate = 30;
}

public string _titleSaveKey = "chima2012";
}
