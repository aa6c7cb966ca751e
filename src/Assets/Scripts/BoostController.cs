/*
 * Tracks whether the boost button's GUI object is visible and, while it is, finds the scene's
 * VehicleEngine, registers itself on it and publishes boost input and readiness each frame through
 * static fields on GlobalInGameData.
 */
using UnityEngine;

public class BoostController : MonoBehaviour {

	public GUIEd_Object button;
	public GUIObject _button = null;
	
	private VehicleEngine _vehicle;
	private bool _active;

	// Use this for initialization
	void Start () {
		if(button == null)
		{
			Debug.LogError( "No button set on boost controller" );
		}
		
		_active = false;
		
		// Clears the shared press flag at start; within this class only Start ever sets it back to
		// false.
		GlobalInGameData._pBoostPressed = false;
	}
	
	private void OnActive()
	{
		FindVehicle();
		FindGUIObjects();
	}
	
	// Update is called once per frame
	void Update () {
		
		if(button == null || button._object == null || !button._object.active)
		{
			_active = false;
		}  
		else
		{
			// _active becomes true on the first visible frame, so OnActive runs once each time the
			// button appears; hiding the button resets the flag, and the next showing runs it
			// again.
			if(!_active)
			{
				_active = true;
				OnActive();
			}
			
			if(_vehicle == null)
			{
				if(!FindVehicle())
				{
					return;
				}
			}	
			
			if ( Input.GetButtonDown("Boost") )
			{				
				GlobalInGameData._pBoostPressed = true;
			}

			GlobalInGameData._pBoostReady = buttonReady;
		}
	}

	bool buttonReady
	{
		get{
			
			if(_vehicle == null)
			{
				return false;
			}
			
			// Ready needs a positive chi value and a vehicle not waiting on _pRip; for example,
			// chi 0 gives false whatever the rip state is.
			bool ready = GlobalInGameData._pChiCurrent > 0
						 && !_vehicle._pRip._waitingForRip;
			
			return ready;
			
		}
	}
	
	private void OnButtonPress()
	{				
		GlobalInGameData._pBoostPressed = true;
		GlobalInGameData._pRipPossible = true;
	}

	private void OnButtonRelease()
	{			
		GlobalInGameData._pRipPossible = false;
	}

	private bool FindVehicle()
	{
		_vehicle = FindObjectOfType(typeof(VehicleEngine)) as VehicleEngine;
		if(_vehicle == null)
		{
			Debug.LogError("Steer Controller could not find a vehicle engine");
			return false;
		}
		
		// Back-reference so the engine can reach this controller.
		_vehicle.boostController = this;
		return true;
	}
	
	
	private void FindGUIObjects()
	{
		if(button._object != null )
		{
			_button = button._object;
		}
		else
		{
			Debug.LogWarning( "Button has no object" );
			return;
		}
	}
}
