using UnityEngine;

/// <summary>
/// The rip cord on the vehicle. Its meter ( GlobalInGameData._pRipCordProportion, 1 = just pulled, 0 = fully wound )
/// sets how long a boost lasts and how much throttle it gives ( _pRipPower ).
/// At the start of a race ( InitiateRip ) the meter winds down over the count down and the player pulls on "go": the
/// nearer to it, the stronger the start; pulls before it are not taken, and no pull by the end of the window is a start
/// with no power. In the race, every boost pulls the cord ( OnRipPulled ): the meter holds a moment, then winds down again.
/// </summary>
public class VehicleRipCordController : MonoBehaviour
{
	#region constants
	private const float 							_cPulledHoldTime 		= 0.5f;		// seconds the meter stays still after a pull
	private const float 							_cEarlyPullGrace 		= 0.1f;		// seconds before "go" that a pull still counts as on time
	private const float 							_cPerfectRipPower 		= 0.95f;	// a start pull at least this strong is a perfect rip
	#endregion

	#region inspector
	[ SerializeField ] private float 				_rechargeTime 			= 3.0f;		// seconds for the meter to wind down from a pull in the race
	[ SerializeField ] private float 				_lateWindow 			= 1.0f;		// seconds after "go" that a start pull still has some power
	[ SerializeField ] private bool 				_ripDebugRendering 		= false;
	#endregion

	#region internal members
	public static VehicleRipCordController 			Instance;

	public bool 									_waitingForRip 			= false;	// the race start waits for the player's pull

	private bool 									_initialised 			= false;
	private bool 									_startPullTaken 		= false;
	private bool 									_ripHeldLastFrame 		= false;
	private float 									_countDownLength;
	private float 									_countDownTimer;
	private float 									_holdTimer;
	private float 									_ripProportion 			= 1.0f;
	private float 									_ripPower 				= 0.0f;
	#endregion

	#region properties
	public float 									_pRipPower								{ get { return _ripPower; } }	// 0 - 1, how strong a pull is now
	#endregion

	#region lifetime
	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if( Instance == this )
		{
			Instance = null;
		}
	}
	#endregion

	#region public interface
	/// \brief readies the cord for a race, the meter wound up; again before turnOffRips does nothing
	public void initialise()
	{
		if( _initialised )
		{
			return;
		}

		_initialised = true;
		_waitingForRip = false;
		_startPullTaken = false;
		_ripHeldLastFrame = false;
		_holdTimer = 0.0f;
		_SetProportion( 1.0f );

		GlobalInGameData._pRipPossible = false;
	}

	/// \brief stops the cord, when leaving the race
	public void turnOffRips()
	{
		_initialised = false;
		_waitingForRip = false;
		_startPullTaken = false;
		_holdTimer = 0.0f;
		_SetProportion( 1.0f );

		GlobalInGameData._pRipPossible = false;
	}

	/// \brief the race start: the meter winds down over the count down, and we wait for the pull
	public void InitiateRip( float countDownLength )
	{
		initialise();

		_countDownLength = Mathf.Max( countDownLength, 0.0001f );
		_countDownTimer = _countDownLength;
		_waitingForRip = true;
		_startPullTaken = false;
		_ripHeldLastFrame = GlobalInGameData._pRipPossible;
		_SetProportion( 1.0f );

		if( _ripDebugRendering ) Debug.Log( "VehicleRipCordController::InitiateRip - count down of " + countDownLength + " seconds" );
	}

	/// \brief the vehicle has taken a pull ( a start or a boost ): the meter goes back up and holds a moment
	public void OnRipPulled()
	{
		_waitingForRip = false;
		_holdTimer = _cPulledHoldTime;
		_SetProportion( 1.0f );
	}

	/// \brief the vehicle has crossed a rip point: the race's count down starts ( once the race is on, StartRace does nothing )
	private void CrossedRipPoint( CheckPoint.CheckpointCrossInfo info )
	{
		GetComponent<VehicleEngine>().StartRace( ( (RipPoint)info._checkpoint )._countDownLength );
	}
	#endregion

	#region update
	private void Update()
	{
		if( !_initialised || Time.timeScale == 0.0f )
		{
			return;
		}

		if( _waitingForRip )
		{
			UpdateStartRip();
		}
		else if( GlobalInGameData._pRaceStarted )
		{
			UpdateMeter();
		}
	}

	// the count down to "go" and the window after it, watching for the pull
	private void UpdateStartRip()
	{
		_countDownTimer -= Time.deltaTime;

		// down to 0 on "go", then back up over the late window
		if( _countDownTimer > 0.0f )
		{
			_SetProportion( _countDownTimer / _countDownLength );
		}
		else
		{
			_SetProportion( -_countDownTimer / Mathf.Max( _lateWindow, 0.0001f ) );
		}

		if( _startPullTaken )
		{
			return;
		}

		// a press of the cord, or of the boost, is the pull ( reading the boost press uses it, so it cannot boost at the start too )
		bool ripHeld = GlobalInGameData._pRipPossible;
		bool pulled = ( ripHeld && !_ripHeldLastFrame ) | GlobalInGameData._pBoostPressed;
		_ripHeldLastFrame = ripHeld;

		if( pulled && _countDownTimer <= _cEarlyPullGrace )
		{
			float power = _countDownTimer > 0.0f ? 1.0f : 1.0f - _ripProportion;
			_StartPull( power );
		}
		else if( _countDownTimer <= -_lateWindow )
		{
			// missed it, start with no power
			_StartPull( 0.0f );
		}
	}

	// in the race the meter winds down, unless it was just pulled
	private void UpdateMeter()
	{
		if( _holdTimer > 0.0f )
		{
			_holdTimer = Mathf.Max( 0.0f, _holdTimer - Time.deltaTime );
			return;
		}

		_SetProportion( Mathf.MoveTowards( _ripProportion, 0.0f, Time.deltaTime / Mathf.Max( _rechargeTime, 0.0001f ) ) );
	}

	// the start pull, taken once
	private void _StartPull( float power )
	{
		_startPullTaken = true;
		_SetProportion( 1.0f - power );

		if( _ripDebugRendering ) Debug.Log( "VehicleRipCordController::_StartPull - power " + _ripPower );

		if( _ripPower >= _cPerfectRipPower && Facades<StatisticsFacade>.Instance != null )
		{
			Facades<StatisticsFacade>.Instance.modifyStat( "game", "perfectRip", 1 );
		}

		GetComponent<VehicleEngine>().AddBoost_Rip( _ripPower );
	}

	private void _SetProportion( float proportion )
	{
		_ripProportion = Mathf.Clamp01( proportion );
		_ripPower = 1.0f - _ripProportion;
		GlobalInGameData._pRipCordProportion = _ripProportion;
	}
	#endregion
}
