/*
 * Turns the left and right GUI button states, or the Horizontal axis when neither is held, into a
 * steering value of -1, 0 or 1 from the buttons, exposed as _pInput. Button callbacks set the
 * _left and _right flags. Update registers with VehicleEngine.Instance, recomputes the input each
 * frame and dims whichever button is not in use.
 */
using UnityEngine;

public class SteerController : MonoBehaviour {
	
	public GUIEd_Object _buttonLeftEd;
	public GUIObject _buttonLeft = null;
	public GUIEd_Object _buttonRightEd;
	public GUIObject _buttonRight = null;
	
	private const float _cAlphaInUse = 1.0f;
	/// <summary>
	/// Button alpha while pressed and while idle.
	/// </summary>
	private const float _cAlphaNotInUse = 0.5f;
	
	private bool _left = false;
	private bool _right = false;
	
	private float _input;
	
	private VehicleEngine _vehicleEngine;
	
	public float _pInput
	{
		get{
			return _input;
		}			
	}
	
	// example of pressed passing back a button reference
	private void OnPressed(GUIEd_Object thatWhichWasPressed)
	{
		if(thatWhichWasPressed == _buttonLeftEd)
		{
			_left = true;
		}
		else if(thatWhichWasPressed == _buttonRightEd)
		{
			_right = true;
		}
	}
	
	// example of a straight off button call back
	private void LeftOn()
	{
		_left = true;
	}
	
	private void LeftOff()
	{
		_left = false;
	}
	
	private void RightOn()
	{
		_right = true;
	}
	
	private void RightOff()
	{
		_right = false;
	}
	
	//example of held callback passing back a reference
	private void OnHeld(GUIEd_Object thatWhichIsHeld)
	{
		if(thatWhichIsHeld == _buttonLeftEd)
		{
			_left = true;
		}
		else if(thatWhichIsHeld == _buttonRightEd)
		{
			_right = true;
		}
	}
	
	// example of leave callback passing back a reference
	private void OnLeave(GUIEd_Object thatWhichWasLeft)
	{
		if(thatWhichWasLeft == _buttonLeftEd)
		{
			_left = false;
		}
		else if(thatWhichWasLeft == _buttonRightEd)
		{
			_right = false;
		}
	}
	
	// example of over callback passing back a reference
	private void OnOver(GUIEd_Object thatWhichIsUnder)
	{
		if(thatWhichIsUnder == _buttonLeftEd)
		{
			_left = true;
		}
		else if(thatWhichIsUnder == _buttonRightEd)
		{
			_right = true;
		}
	}
	
	// example of released callback passing back a reference
	private void OnReleased(GUIEd_Object thatWhichWasPressed)
	{
		if(thatWhichWasPressed == _buttonLeftEd)
		{
			_left = false;
		}
		else if(thatWhichWasPressed == _buttonRightEd)
		{
			_right = false;
		}
	}
	
	void Awake()
	{
		if(_buttonLeftEd != null)
		{
			_buttonLeft = _buttonLeftEd._object;
		}
		
		if(_buttonRightEd != null)
		{
			_buttonRight = _buttonRightEd._object;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// Resetting each frame stops input from accumulating across frames.
		_input = 0.0f;
		
		if(_vehicleEngine == null)
		{
			_vehicleEngine = VehicleEngine.Instance;
			
			if(_vehicleEngine == null)
			{
				// Without an engine, Update returns before reading input, so _pInput stays 0 and
				// the buttons are not re-tinted that frame.
				return;
			}
			
			_vehicleEngine.steerController = this;
		}
		else if(VehicleEngine.Instance == null)
		{
			 // Drops the stale reference; the next frame searches again and re-registers.
			 _vehicleEngine = null;
		}
		
		
		// The axis is used only when no button is held; once either button is held, the axis is
		// ignored.
		if ( !_left && !_right )
		{
			_input = Input.GetAxisRaw("Horizontal");
		}
		else
		{
		
			// With both buttons held, -1 + 1 gives 0.
			if(_left)
			{
				_input -= 1;
			}
		
			if(_right)
			{
				_input += 1;
			}
		}
		
		if(_buttonLeft != null)
		{
			_buttonLeft.alphaInShader = _left ?_cAlphaInUse : _cAlphaNotInUse;
		}
		else if(_buttonLeftEd != null)
		{
			// If _object was not available in Awake, it is fetched again here each frame until it
			// is found.
			_buttonLeft = _buttonLeftEd._object;
		}
		
		if(_buttonRight != null)
		{
			_buttonRight.alphaInShader = _right ? _cAlphaInUse : _cAlphaNotInUse;
		}
		else if(_buttonRightEd != null)
		{
			_buttonRight = _buttonRightEd._object;
		}
	}
}
