using UnityEngine;

#pragma warning disable 0649, 0168

[RequireComponent( typeof( VehicleRipCordController ), typeof( BoxCollider ) )]
[RequireComponent( typeof( VehicleTendingHandler ) )]
public class VehicleEngine : MonoBehaviour
{
	private const float 							_cWheelRadius = 0.4f; // things look better if we do this
	private const float 							_cSpeedToStartWheelEffects = 2.0f;
	private const float 							_cWheelEmitterSpeedRatioMultiplier = 5.0f;

	[System.Serializable]
	public class WheelFrictionCurveValues
	{
		public float 								_extremumSlip;
		public float 								_extreamValue;
		public float 								_asymptoteSlip;
		public float 								_asymptotsValue;
		public float 								_stiffness;

		/// <summary>
		/// Defaults for a new curve: the grip peak sits at slip 1 and falls to half by slip 2.
		/// </summary>
		public  									WheelFrictionCurveValues( )
		{
			_extremumSlip 		= 1;
			_extreamValue 		= 300;
			_asymptoteSlip 		= 2;
			_asymptotsValue 	= 150;
			_stiffness			= 1;
		}

		public WheelFrictionCurve					_pWheelFrictionCurve
		{
			get
			{
				// WheelCollider friction is a struct, so a fresh copy is built on each read and
				// must be assigned to the collider as a whole.
				return new WheelFrictionCurve
				{
					extremumSlip = _extremumSlip, 
					extremumValue = _extreamValue, 
					asymptoteSlip = _asymptoteSlip, 
					asymptoteValue = _asymptotsValue, 
					stiffness = _stiffness
				};
			}
		}
	};

	[System.Serializable]
	public class Wheel
	{
		public WheelCollider 						_collider;
		public Transform 							_wheelGraphic;
		public bool 								_driveWheel;
		public bool 								_steerWheel;
		public ParticleSystem 						_dirtParticles;
		public Vector3								_wheelVelo			= Vector3.zero;
		public Vector3 								_groundSpeed 		= Vector3.zero;
		public Vector3 								_previousGroundSpeed= Vector3.zero;
		public Vector3 								_lastEmitPosition	= Vector3.zero;
		public float 								_previousSteeringAngle= 0.0f;
		public int 									_lastSkidmark		= -1;

		private WheelFrictionCurveValues 			_frictionForwaredInitial;
		private WheelFrictionCurveValues 			_frictionSidwaysInitial;

		public WheelFrictionCurveValues 			_frictionForwards		= new WheelFrictionCurveValues();
		public WheelFrictionCurveValues 			_frictionSidways		= new WheelFrictionCurveValues();

		public float 								_steerWheelVisualTurnReduction = 0.5f;

		/// <summary>
		/// Wheels only come from the serialized array; other code cannot construct one.
		/// </summary>
		private										Wheel( )
		{
		}

		public WheelFrictionCurveValues 			_pFrictionForwardInitial
		{
			get { return _frictionForwaredInitial; }
			set { _frictionForwaredInitial = value; }
		}

		public WheelFrictionCurveValues 			_pFrictionSidwaysInitial
		{
			get { return _frictionSidwaysInitial; }
			set { _frictionSidwaysInitial = value; }
		}
	};

	/// <summary>
	/// The last engine to run Awake becomes the instance.
	/// </summary>
	public static 	VehicleEngine 				Instance;

	// DEBUG
	[ SerializeField ] private 	bool 				_physicsDebugRendering 	= false;
	[ SerializeField ] private 	bool 				_movementDebugRendering = false;
	[ SerializeField ] private	bool				_boostDebugRendering	= false;

	// calamity
	[ SerializeField ] private bool 				_allowBrake			= false;
	[ SerializeField ] private bool 				_allowReverse		= false;

	// auto throttle
	[ SerializeField ] private bool 				_autoThrottle											= true;
	[ SerializeField ] private float 				_autoThrottleDecreaseRate								= 0.05555555f;	// one seconds worth

	// allow the chica's to have a override, to allow better acess to the mid grip
	public bool										_canAlwaysBoost											= false;

	public	Transform 								_seat;														// where the player sits in the vehicle
	public 	Transform 								_centreOfMass;
	public  Transform 								_rotationPoint;
	public 	Transform 								_model;

	public 	Wheel[] 								_aWheels;
	[SerializeField]
	private float[] 								_aGearSpeeds;

	// TEST
	[ SerializeField ] private float 				_minAutoThrottlePercent									= 0.5f;			// use this as the base throttle amount, so the player can control it between this and 1
	[ SerializeField ] private float 				_autoThrottleValue 										= 1.0f;
	/// <summary>
	/// Width of the player-controlled throttle band, 1 minus the minimum; it is used as a divisor
	/// for the HUD percent.
	/// </summary>
	private float 									_autoThrottleRange;																		// this is set in start, its used to gauge the rip cord and boost power
	private float 									_autoThrottleHUDValue;
	// TEST

	// state bools
	[ SerializeField ] private bool 				_autoThrottleControl									= true;
	private bool 									_canSteer;
	private bool 									_canDrive;
	[ SerializeField ] private bool 				_canUpdate 												= true;
	[ SerializeField ] private bool 				_inAir;
	[ SerializeField ] private bool 				_prevInAir;
	[ SerializeField ] private bool 				_reversing;

	/// movement variables
	public int 										_numberOfGears											= 5;
	public float 									_maxAngleFromSpline 									= 40.0f; 	// the max angle from the spline the speeder can force

	public float 									_gearCurvePower											= 2;
	public float 									_minSpeed 												= 15; 		// min speed for the vehicle, this will be min throttle value
	public float 									_bottomSpeed 											= 15; 		// the slowest we want this puppy to go
	public float 									_topSpeed 												= 100;		// the max speed for the speeder
	public float 									_topSpeedBoost											= 150;		// the max speed for the speeder when boosting
	[ SerializeField ] private float 				_currentEngineForce;												// this is the current engine power,	  backend variable, not modifiable
	public float 									_maxEngineForce 										= 700;		// this is the base speed for the vehicle
	public float 									_minEngineForce 										= 100;		// the minimum engine force applied once velocity has reached top speed
	[ SerializeField ] private float 				_throttleInput;														// the players current vertical input, backend variable, not modifiable
	public float 									_angVelInputVec 										= 40;		// the steeking the vehicle does to move toward the input vector
	public float 									_angVelMove 											= 30;		// the turning the vehicle does to move toward the move vector
	public float 									_angVelOri 												= 20;		// the turning the vehicle does to move toward the spline direction
	public float 									_angVelInAirMultiplier									= 1;		// the multiplier for when the vehicle is in the air
	public float 									_angVelCollisionMultiplier								= 2;		// the multiplier for when the vehicle collides
	
	[ SerializeField ] private float 				_steerInput;														// the players current horizontal input,  backend variable, not modifiable
	
	//variables for velocity and boost
	[ SerializeField ] private float 				_boostTimer 											= 0;		//our current position in the boost, backend variable
	[ SerializeField ] private float 				_boostDurationCurrent;												//the current length of the added boost, backend variable, not modifiable
	public float 									_boostDurationMax 										= 2.0f; 	//the amount of time spent boosting from a max rip cord hit
	public float 									_boostDurationMin 										= 1.0f; 	//the amount of time spent boosting from a min rip cord hit
	public float 									_boostEngineForceChi 									= 200.0f;	//the amount of power added from a chi boost
	public float 									_boostEngineForceRip 									= 400.0f;	//the amount of power added from a rip boost, this will be affected by the length of pull
	public float 									_boostEngineForceMax  									= 1000.0f;	//the max amount of power the boost can provide, chi and rip are calculated on this
	[ SerializeField ] private float 				_boostPowerCumulative;												//the current amount of power boost we have added and have left, backend variable

	// Private values
	private Vector3									_inputVec;
	private Vector3 								_moveVec;
	private Vector3 								_steeringVec;

	// spline variables
	private Vector3									_currentSplinePos;
	private Vector3									_currentSplineDir;
	private Vector3									_currentMaxVectorLeft;
	private Vector3									_currentMaxVectorRight;

	private float									_leanVelocity;												// the variable for smoothdamp angle for the lean anim

	// fx variables
	protected float 								_currentRevs;															// current vehicle revs ( 0:1 ), backend variable, non changeable
	[ SerializeField ] protected int 				_currentGear;															// our current gear ( 0:gearcount ), backend variable, non changeable
	[ SerializeField ] private float 				_currentSpeed;															// the current speed the vehicle is traveling at ( 0:topspeed ), backend variable, non changeable
	[ SerializeField ] private float 				_speedFraction;

	[SerializeField]
	private bool 									_justCollided			= false;

	//rip stuff
	[ SerializeField ] private bool					_stationaryRipStart		= true;
	private VehicleRipCordController 				_rip;

	//dust fx
	private GameObject 								_dust;

	private VehicleTendingHandler 					_tendingHandler;

	private SteerController 						_steerController;
	private BoostController 						_boostController;

	private VehicleAnimationHandler 				_animHandler;
	private VehicleCollisionHandler 				_collisionHandler;

	// stuck variables
	private const float 							_cStationaryTime 		= 2.5f;	// in seconds, how long is the player stationary for
	private const float 							_cAngleArriveRange		= 0.1f;	// what amount of distance needs to be between the vectors to start moving them 
	private const float 							_cAutoThrottleDecreaseOnCollision = 0.333333f; // third of the auto throttle
	private const float 							_cAutoThrottleHudRate 	= 0.085f;
	private const float 							_cNonDriveWheelInAirSlowDownRate = 0.9f;	// this is the rate that the front or back wheels will slow down in the air
	private const float 							_cEnginePowerFallOffRate = 150.0f;			// this is the rate at which our engine forces diminishes when no throttle is active 
	private const float 							_MinPosIndicatorX 		= 360.0f;
    private const float 							_MaxPosIndicatorX 		= 595.0f;
	private const float 							_cMinSpeedoPercent		= 0.05f;
	private float 									_timeStationary			= 0.0f;

	public float									_maxRespawnSpeed		= 999.0f;	// this speed is used in the checkpoint story, it is ideal to limit the speed that this occurs at

	/// quick accessor to the private cached rip cord
	public VehicleRipCordController 				_pRip										{ get { return _rip; } }

	public VehicleAnimationHandler 					_pAnimHandler								{ get { return _animHandler; } }

	public VehicleTendingHandler 					_pTendingHandler							{ get { return _tendingHandler; } }

	/// Accessor pass throughs
	public float 									_pCurrentRevs 								{ get { return _currentRevs;   		} }
	public int 										_pCurrentGear 								{ get { return _currentGear;   		} }
	public float 									_pCurrentSpeed 								{ get { return _currentSpeed;		} }
	public float 									_pCurrentEngineForce 						{ get { return _currentEngineForce; } }
	public SteerController 							steerController								{ get { return _steerController;	} set { _steerController = value;	} }
	public BoostController 							boostController								{ get { return _boostController;	} set { _boostController = value;	} }

	// combined values
	public float 									_pSpeedFraction 							{ get { return _speedFraction; } private set { _speedFraction = Mathf.Clamp01( value ); } }
	/// <summary>
	/// Current extra boost power as a fraction of the cap. 400 cumulative with half the timer left
	/// gives 400 × 0.5 / 1000 = 0.2. The timer is only above zero after _AddBoostBase has set
	/// _boostDurationCurrent, so the divisor has been set whenever this runs.
	/// </summary>
	public float 									_pBoostFraction 							{ get { return _pIsBoosting ? Mathf.Clamp( _boostPowerCumulative * ( _boostTimer / _boostDurationCurrent ) / _boostEngineForceMax, 0.0f, 1.0f ) : 0.0f; } }
	
	// state checks
	public bool 									_pVehicleIsGrounded							{ get { return !_inAir; } }
	/// <summary>
	/// Counts as turning once the move and steering vectors differ by 0.1° or more.
	/// </summary>
	public bool 									_pIsTurning 								{ get { return Vector3.Angle( _moveVec, _steeringVec ) >= _cAngleArriveRange; } }
	public bool										_pCanUpdate									{ get { return _canUpdate; } set{ _canUpdate = value; } }
	
	public Vector3 									_pMoveVector 								{ get { return _moveVec; } }
	public Vector3 									_pInputVector 								{ get { return _inputVec; } }
	public Vector3 									_pSteeringVector							{ get { return _steeringVec; } }

	public bool 									_pIsBoosting								{ get { return _boostTimer > 0.0f; } }
	/// <summary>
	/// Tending also requires the handler to report the vehicle as accurate on the spline.
	/// </summary>
	private bool											  _pIsTending								{ get { return _tendingHandler != null && _tendingHandler._pIsAccurate; } }	// returns if the player is on the spline

	public bool 									_pJustCollided								{ get { return _justCollided; } set { _justCollided = value; } }

	/// \brief Starts the race, when we hit the coutdown time.
	public void StartRace( float countDownLength = 3.0f )
	{
		// make sure we are not already started
		if( GlobalInGameData._pRaceStarted )
		{
			return;
		}

		// initialise chi
		VehicleChiHandler._pInstance.Initialise();

		// initialise all the inputs, so that proportions are not wiped out
		// changing this is causing the fucking title screen flash, where it loads twice
		// Must Reset, to counter for IMPACT DURING COUNTDOWN bug... sync velo and input would send speeders the wrong way
		Input.ResetInputAxes();
		GlobalInGameData._pBoostPressed = false;
		GlobalInGameData._pRipPossible = false; // Must disable to cater for rip cord & auto throttle input sync hack

		// get the rip cord ( if any ) and initiate it, if no rip cord can be found, just start the game
		VehicleRipCordController rip = GetComponent<VehicleRipCordController>();
		if( countDownLength > 0.0f && rip != null )
		{
			// On this path the race starts later, when the rip cord is pulled.
			rip.InitiateRip( countDownLength );
		}
		// we missed it, just start the game
		else if( !GlobalInGameData._pRaceStarted )
		{
			GlobalInGameData._pRaceStarted = true;
			Rigidbody rigid = GetComponent<Rigidbody>();
			if( rigid != null )
			{
				// Replacing the constraints drops the position freeze from Start while keeping
				// rotation frozen.
				rigid.constraints = RigidbodyConstraints.FreezeRotation;
			}
		}
	}

	void OnSignal()
	{
		// Update and FixedUpdate do nothing until this or the setter turns updating back on.
		_pCanUpdate = true;
	}

	// a checkpoint we cross going forwards hears of us, the finish's DuelController among them
	void CrossedCheckpoint( CheckPoint.CheckpointCrossInfo info )
	{
		if( info._direction == CheckPoint.ECheckpointCrossDirection.FORWARDS )
		{
			info._checkpoint.BroadcastMessage( "OnPlayerEnter", SendMessageOptions.DontRequireReceiver );
		}
	}

	void OnDisable()
	{
	}

	void OnDestroy()
	{
		// Cleared whenever any engine is destroyed, even if it is not the current instance.
		Instance = null;
	}

	public void Awake()
	{
		// keep reference to this one
		Instance = this;

		// convert from miles per hour to meters per second, remember that we can calculate with meters per second
		// not possible to do it right in the object parameters
		_minSpeed			= MilesPerHourToMetersPerSecond( _minSpeed );
		// These run once in Awake, before Start's SetupGears reads _topSpeed, so gear thresholds
		// are in m/s and include the stat scaling. Inspector values are in mph.
		_bottomSpeed		= MilesPerHourToMetersPerSecond( _bottomSpeed );
		_topSpeed			= MilesPerHourToMetersPerSecond( _topSpeed );
		_topSpeedBoost		= MilesPerHourToMetersPerSecond( _topSpeedBoost );

		// initialise the truth vectors
		_inputVec = new Vector3();
		_steeringVec = new Vector3();
		_moveVec = new Vector3();
		
		// set the bool states
		_inAir = false;
		_reversing = false;
		_justCollided = false;
		
		_tendingHandler = GetComponent<VehicleTendingHandler>();
		if( _tendingHandler == null )
		{
			Debug.LogError( "'VehicleEngine' requires component 'VehicleTendingHandler'" );
		}

		_collisionHandler = GetComponent<VehicleCollisionHandler>();

		// initialise the auto throttle values
		_autoThrottleValue = _minAutoThrottlePercent;
		_autoThrottleHUDValue = _minAutoThrottlePercent;
		_autoThrottleRange = 1.0f - _minAutoThrottlePercent;

		// get anmd cach the rip cord, if this cannot be found, emit an error
		_rip = GetComponent<VehicleRipCordController>();
		if( _rip == null )
		{
			Debug.LogError( "'VehicleEngine' requires component 'Rip'" );
		}

		// apply charasctersistics if required
		if( Facades<GameDataFacade>.Instance != null )
		{
			float speedor = 1;
			float handling = 1;
			// gather data
			if( Facades<GameDataFacade>.Instance.ManageGameData( false, GameDataFacade.DATA_PARAM.SPEED, ref GlobalDefines._globalDummyValue ) )
			{
				speedor = GlobalDefines._globalDummyValue.getNumber();
			}

			if( Facades<GameDataFacade>.Instance.ManageGameData( false, GameDataFacade.DATA_PARAM.HANDLING, ref GlobalDefines._globalDummyValue ) )
			{
				handling = GlobalDefines._globalDummyValue.getNumber( );
			}

			// Both stats pass through the 0.9 constant as well, so a stat of 1 leaves top speed
			// and turn rates at 90%.
			handling *= _cNonDriveWheelInAirSlowDownRate;
			speedor *= _cNonDriveWheelInAirSlowDownRate;

			// multiply
			_topSpeed *= speedor;
			_topSpeedBoost *= speedor;
			_bottomSpeed *= speedor;
			_angVelInputVec *= handling;
			_angVelMove *= handling;
			_angVelOri *= handling;
		}
	}

	public virtual void Start()
	{
		_inputVec = transform.forward;
		_moveVec = transform.forward;
		_steeringVec = transform.forward;
		_currentSplinePos = new Vector3();
		_currentSplineDir = new Vector3();
		_currentMaxVectorLeft = new Vector3();
		_currentMaxVectorRight = new Vector3();
		
		SetupWheelColliders();
		SetupWheelFrictionCurve();

		SetupGears();

		SetupGraphics();

		// Without a stationary rip start the race counts as started at once.
		GlobalInGameData._pRaceStarted = !_stationaryRipStart;

		// need to start frozen until game starts
		if( !GlobalInGameData._pRaceStarted )
		{
			Rigidbody rb = GetComponent<Rigidbody>();
			if( rb != null )
			{
				rb.constraints = 
					RigidbodyConstraints.FreezePosition | 
					RigidbodyConstraints.FreezeRotationX | 
					RigidbodyConstraints.FreezeRotationY | 
					RigidbodyConstraints.FreezeRotationZ;
			}
			else
			{
				// With no rigidbody there is nothing to hold in place, so the race starts
				// immediately.
				GlobalInGameData._pRaceStarted = true;
			}
		}

		_animHandler = GetComponentInChildren<VehicleAnimationHandler>();
		if( _animHandler == null )
		{
			Debug.LogWarning( "VehicleEngine::Start - could not find an anim handler, we will have no one shot anims." );
		}
	}


	private void Update()
	{
		//if we cannot update then stop
		if( !_canUpdate )
		{
			return;
		}

		// While paused nothing updates, including the auto throttle and the HUD percent.
		if (Time.timeScale == 0.0f)
		{
			return;
		}

		// update the auto throttle
		UpdateAutoThrottle();

		//if the race has started then ask for input and perform the usual tasks
		if( GlobalInGameData._pRaceStarted )
		{
			// Speed and gear use only the local forward component, so sideways sliding does not
			// count as speed.
			Vector3 localVelocity = transform.InverseTransformDirection( rigidbody.velocity );
			GetInput( ref _throttleInput, ref _steerInput, localVelocity ); //Grab inputs from buttons

			// Update wheels speed
            UpdateWheelGraphics( localVelocity );
			UpdateSpeedAndGear( localVelocity );

			// detect stuck / resets
			UpdateStuckDetection();

			// render DEBUG colours
			DebugRendering();

			//update the boost
			if( _pIsBoosting )
			{
				//if we are boosting then time until we have stopped
				_boostTimer = Mathf.Clamp( _boostTimer - Time.deltaTime, 0.0f, _boostTimer );
				//we have finished
				if( _boostTimer <= 0.0f )
				{
					// The spent boost power is cleared only once the timer reaches zero.
					_boostPowerCumulative = 0.0f;
      			}
			}

			// we are boosting, add the SpeedStreak
			if( _pIsBoosting )
			{
				// One streak is created per frame while boosting. Random.Range with int arguments
				// excludes the maximum, so offsets are whole metres from -10 to 9 right and -5 to
				// 4 up.
				Transform streak = ((GameObject)Instantiate( Resources.Load( "SpeedStreak" ) ) ).transform;
				streak.rotation = transform.rotation;
				streak.position = transform.position + transform.forward * 5.0f 
														+ transform.right * Random.Range( -10, 10 ) 
														+ transform.up * Random.Range( -5, 5 );
			}
		}
	}
	

	// Update Physics
	private void FixedUpdate()
	{
		//if we cannot update then stop
		if( !_canUpdate )
		{
			return;
		}

		//if the race hasnt started yet, then dont update the physics
		if( !GlobalInGameData._pRaceStarted )
		{
			return;
		}

		Vector3 localVelocity = transform.InverseTransformDirection( rigidbody.velocity );					// get the local velocity, no point in getting it over and over
		UpdateStates();																						// update our states ( what we can and can't do )
		UpdateFriction( localVelocity );
		UpdateDrag( localVelocity );
		CalculateEnginePower( localVelocity );																// perform the engine calculation
		// Steering runs before throttle so that the force goes along this step's move vector.
		// Speed fraction and input come from the last Update.
		UpdateAndApplySteering( localVelocity );															// perform the needed steering, if any, and update the vectors
		ApplyThrottle( localVelocity );																		// apply the engine force to the vehicle
	}

	//detect if we are stuck and reset
	void UpdateStuckDetection()
	{
		// Time below 5 m/s accumulates, and faster running bleeds it back off. A respawn comes
		// after 2.5 s of net stillness or on falling below y = -50.
		bool anyReason = false;

		//add to or reverse the stuck elapsed time counter
		if( _currentSpeed <= 5.0f )
		{
			_timeStationary += Time.deltaTime;
		}
		else if( _timeStationary > 0.0f )
		{
			_timeStationary -= Time.deltaTime;
		}

		//if we are off the track or we havent moved in a while, then respawn
		if( transform.position.y <= -50.0f )
		{
			anyReason = true;
		}
		else if( _timeStationary >= _cStationaryTime )
		{
			anyReason = true;
		}

		//we have a reason, lets respawn
		if( anyReason )
		{
			anyReason = false;
			_timeStationary = 0.0f;

			// Without a tending handler there is nowhere to respawn to, but the timer is still
			// reset.
			if( _tendingHandler != null )
			{
				//reposition and orientate
				transform.position = _tendingHandler._pLastValidLinePos;
				transform.rotation = _tendingHandler._pLastValidLineDir;

				//force the vehicle to go forward
				ForceMovementVectors( transform.forward );
			}
		}
	}

	//read all the flags and determine what movement we can do
	public void UpdateStates()
	{
		_canDrive = true;
		_canSteer = true;

		//determine if we are in the air and deal with the fallout
		//	to do this we count the wheels, its a little slower but much better
		byte count = 0;
		// In the air only when every wheel is off the ground. An empty _aWheels counts as in the
		// air. Every wheel needs a collider here, since SetupWheelColliders only warns.
		foreach( Wheel wheel in _aWheels )
		{
			if( !wheel._collider.isGrounded )
				++count;
		}

		// test if any of the wheels are off the ground
		_inAir = count == _aWheels.Length;	// all off the ground

		// _prevInAir is updated last, so landing and take-off each fire once per transition.
		if( !_inAir && _prevInAir )
		{
			OnHitGround( -transform.InverseTransformDirection( rigidbody.velocity ) );
		}
		else if( _inAir && !_prevInAir )
		{
			if( _animHandler != null )
			{
				_animHandler.OnTakeOff();
			}

			// take off sound
			if( SoundManager.Instance != null )
				SoundManager.Instance.PlayOneShot3DSound( "Veh_Jump", transform.position );
 		}

		_prevInAir = _inAir;
	}

	public void UpdateAutoThrottle()
	{
		// update the auto throttle
		if( GlobalInGameData._pRaceStarted )
		{
			// At the default 0.0556 per second, falling from 1 to the 0.5 floor takes 9 seconds.
			_autoThrottleValue -= _autoThrottleDecreaseRate * Time.deltaTime;
			_autoThrottleValue = Mathf.Clamp( _autoThrottleValue, _minAutoThrottlePercent, 1.0f );

			// The HUD value moves at most 0.085 per call, not per second, so how fast it follows
			// depends on the frame rate.
			_autoThrottleHUDValue = Mathf.MoveTowards( _autoThrottleHUDValue, _autoThrottleValue, _cAutoThrottleHudRate );
		}
		
		// Maps the HUD value from [_minAutoThrottlePercent, 1] onto [0, 1], floored at 0.05. With
		// a minimum of 0.5 the range is 0.5, so a HUD value of 0.75 gives 0.5, and the minimum
		// itself gives 0, which is clamped to 0.05. _minAutoThrottlePercent must stay below 1, or
		// _autoThrottleRange is zero here.
		GlobalInGameData._pAutoThrottlePercent = Mathf.Clamp( 1.0f - ( 1.0f - _autoThrottleHUDValue ) / _autoThrottleRange, _cMinSpeedoPercent, 1.0f );
	}

	public void UpdateFriction( Vector3 localVelocity )
	{

	}

	public void UpdateDrag( Vector3 localVelocity )
	{

	}

	//Makes sure the wheel colliders are actually available for use
	public void SetupWheelColliders()
	{
		int count = 0;
		foreach( Wheel wheel in _aWheels )
		{
			if( wheel._collider == null )
			{
				// Only warns; later per-frame code still dereferences the collider.
				Debug.LogWarning( "VehicleEngine::SetupWheelColliders - wheel index: " + count + " - has no collider, set this in tools." );
			}

			++count;
		}
	}

	public void SetupWheelFrictionCurve()
	{
		foreach( Wheel wheel in _aWheels )
		{
			// cache the curves here, the set may be different for front and back
			wheel._pFrictionForwardInitial = wheel._frictionForwards;
			wheel._pFrictionSidwaysInitial = wheel._frictionSidways;

			// set the initial values now
			if( wheel._collider != null )
			{
				wheel._collider.sidewaysFriction = wheel._frictionSidways._pWheelFrictionCurve;
				wheel._collider.forwardFriction = wheel._frictionForwards._pWheelFrictionCurve;
			}
		}
	}

	// workt out the speeds for each gear, we move exponentially so the curve is better
	public void SetupGears()
	{
		// Gear thresholds are evenly spaced in the root domain and then raised back by
		// _gearCurvePower, so the low gears are short and the high gears long. For example,
		// _topSpeed 44.7 m/s (100 mph before any stat scaling), power 2 and 5 gears give a root of
		// 6.686 and a step of 1.337, so the thresholds are about 1.79, 7.15, 16.09, 28.61 and
		// 44.70 m/s. The top gear always ends at exactly _topSpeed.
		_aGearSpeeds = new float[ _numberOfGears ];

		// if we only have 1 gear then that's it
		if( _numberOfGears > 1 )
		{
			float speed = Mathf.Pow( _topSpeed, 1.0f / _gearCurvePower );	// work out the normal speed
			float gearDivider = speed / _numberOfGears; 					// calculate gear spaces

			for( int i = 0; i < _numberOfGears; ++i )
			{
				float temp = gearDivider * ( i + 1 );					// make it relative to the gear
				_aGearSpeeds[ i ] = Mathf.Pow( temp, _gearCurvePower );	// add the skew, exponentionality
			}
		}
		else
		{
			// With one gear its threshold is the top speed. _numberOfGears must be at least 1,
			// because this branch writes index 0.
			_aGearSpeeds[ 0 ] = _topSpeed;
		}
	}

	// within the engine we need the revs and the current vehicle gear
	public void UpdateSpeedAndGear( Vector3 localVelocity )
	{
		_currentGear = 0;

		// now run the gears, we're trying to place the vehicle within the current set of gears we have
		// so when we know which gear we are in, we then find out how far through that gear we are, this becomes our revs
		for( int i = 0; i < _numberOfGears - 1; ++i )
		{
			if( localVelocity.z > _aGearSpeeds[ i ] )
			{
				_currentGear = i + 1;
			}
		}
		
		// now the actual revs value ( we dont cover the top, just >= that)
		if( _currentGear != 0 )
		{
			// Revs are the fraction of the way through the current gear band. At 10 m/s with the
			// gears above, the vehicle is in gear 2 and revs are (10 - 7.15) / (16.09 - 7.15) ≈
			// 0.32. Above the last threshold revs go past 1, and when reversing the negative z
			// lands in gear 0 with revs |z| / first threshold.
			_currentRevs = Mathf.Abs( ( localVelocity.z - _aGearSpeeds[ _currentGear - 1 ] ) / ( _aGearSpeeds[ _currentGear ] - _aGearSpeeds[ _currentGear -1 ] ) );
		}
		else
		{
			_currentRevs = Mathf.Abs( localVelocity.z / _aGearSpeeds[ _currentGear ] );
		}

		// reversing
		_reversing = localVelocity.z < 0;

		// update default the speed, can override later
		_currentSpeed = Mathf.Abs( localVelocity.z );
		// update the speed with the fraction, remember this is a postion outside the range, since the vehicles can exceed their normal max speed
		// when given extra speed from a boost.
		_pSpeedFraction = _currentSpeed / ( _topSpeed );
	}

	// overridable function to supply the throttle and steer input, the caller will override and supply their own controls
	protected virtual void GetInput( ref float throttleInput, ref float steerInput, Vector3 localVelocity )
	{
		throttleInput = Input.GetAxisRaw( "Vertical" );
		if( _steerController != null )
		{
			steerInput = _steerController._pInput;
		}
		else
		{
			steerInput = Input.GetAxisRaw( "Horizontal" );
		}

		// boost
		if( GlobalInGameData._pBoostPressed )
		{
			AddBoost_Chi();
		}

		// the vehicle can only go forward
		if( !_allowBrake && !_allowReverse )
		{
			// Unless braking or reversing is allowed, negative input is dropped.
			throttleInput = Mathf.Clamp01( throttleInput );
		}

		// auto throttle
		if( _autoThrottle )
		{
			// The auto throttle replaces the input when the player gives none, or always when
			// player control of it is off.
			if( !_autoThrottleControl || throttleInput == 0.0f )
			{
				throttleInput = _autoThrottleValue;
			}
		}
	}

	//all the engine calcs
	public void CalculateEnginePower( Vector3 localVelocity )
	{
		//if we're boosting then we need to apply this to our max possible
		if( _pIsBoosting && _throttleInput >= 0.0f ) // no boost if player starts reversing
		{
			// The extra boost power tapers linearly with the remaining timer. For example, 400
			// cumulative power with 1 of 2 seconds left adds 200.
			_currentEngineForce = _maxEngineForce + _boostPowerCumulative * ( _boostTimer / _boostDurationCurrent );
		}
		//we have no throttle, allow for a falloff
		else if( _throttleInput == 0 )
		{
			//if we have some current force left then start to drop it off, so its not a dead halt, and the vehicle will drift to a stop
			if( _currentEngineForce > 0.0f )
			{
				_currentEngineForce = Mathf.Clamp( _currentEngineForce - _cEnginePowerFallOffRate * Time.deltaTime, 0, _currentEngineForce );
			}
		}
		else
		{
			//otherwise we can supply it all, remembering that we 'peel off' some of the torque as we approach max velocity
			_currentEngineForce = ( 1.0f - _pSpeedFraction ) * _maxEngineForce;
		}
		
		// make sure auto throttle doesnt go super limit at the start and the end of the race, we want to keep the speed regular
		if( _autoThrottle && _currentSpeed <= _minSpeed )
		{
			// This overrides every branch above, including the falloff, and skips the clamp, so at
			// or below _minSpeed the force is 4 × 700 = 2800 with the defaults.
			_currentEngineForce = _maxEngineForce * 4.0f;
		}
		//we have some force, clamp it so that its 'realistic'
		//	( 1350 is the max vector x on a rigidbody by the way, so don't add to much... )
		else if( _currentEngineForce >= 0 )
		{
			// Any non-negative force reaches this clamp, so the no-throttle falloff is lifted back
			// to at least _minEngineForce. A boosted force is also capped at _maxEngineForce here
			// (700 + 200 becomes 700), leaving the higher speed cut-off below as the boost's
			// effect in this branch.
			_currentEngineForce = Mathf.Clamp( _currentEngineForce, _minEngineForce, _maxEngineForce );

			// peel off the power a small amount as we approach the top speed, chasing but never catching it
			float 	minSpeedResult = _bottomSpeed + ( _topSpeed - _bottomSpeed ) * GlobalInGameData._pAutoThrottlePercent;
			if( _currentSpeed > ( _pIsBoosting ? _topSpeedBoost : minSpeedResult ) )
			{
				_currentEngineForce = 0.0f;
			}
		}
	}

	// if we can drive then update the force applied
	public void ApplyThrottle( Vector3 localVelocity )
	{
		//if we cannot drive ( maybe we have crashed ), then break out
		if( !_canDrive )
		{
			return;
		}

		//otherwise, apply the current force
		if( _throttleInput != 0 || _pIsBoosting )
		{
			float newForce = 0f;
			
			float throttle = _throttleInput;
			// While boosting with no throttle input, full throttle is used so the boost still
			// pushes.
			if( throttle == 0.0f )
			{
				// when boosting you always add speed, when you let go of throttle but still boosting its BAD to add 0 speed, so we need to treat the throttle input = 1, input is polled in the update framerate so we can test here no prob
				throttle = _pIsBoosting ? 1.0f : _throttleInput;
			}

			// Multiplying by mass makes the push independent of mass. At full throttle, 700 force
			// and a 0.02 s fixed step, AddForce changes velocity by 700 × 0.02 × 0.02 = 0.28 m/s
			// per step, about 14 m/s².
			newForce = throttle * _currentEngineForce * rigidbody.mass;

			if( !_allowReverse && _reversing && newForce < 0.0f )
			{
				newForce = _currentSpeed; // handbreak style deceleration
			}
			rigidbody.AddForce( _moveVec * Time.deltaTime * newForce );
		}
	}

	//determines the speed and rate in which we steer the vehicle
	public void UpdateAndApplySteering( Vector3 localVelocity )
	{
		float turnAmount = 0.0f; // this is how much the move vector has been adjusted
		float deltaAngle = 0.0f; // this is the amount we need to adjust the moveVector to get to the desitnation

		//	so obviously a steeringAngle of 0 is no turn, make it non 0 and we turn
		//		everytime we turn at full we factor in the scale rate
		//	also when we are in the air we need to modify the steering rate down ( angVelInsputVec - in air multiplier )
		//		when this is in effect we let the rotation be normal, so we can rotate in the air

		float inAirMultiplier = _inAir ? _angVelInAirMultiplier : 1.0f;				//setup the in air modifier
		float inCollisionMultiplier = _justCollided ? _angVelCollisionMultiplier : 1.0f;	//setup the in collision modifier
		float tendingMoveWeight = 0.0f;
		Vector3 tendingMove = Vector3.zero;

		// if we can steer, then update the steering
		if( _canSteer && _steerInput != 0.0f )
		{
			// This scales the stored field itself. Several FixedUpdate steps between two Update
			// reads therefore shrink it geometrically: 1, 0.8, 0.64.
			_steerInput *= 0.8f;
			// Degrees this step. Full input (0.8 after scaling) at 40 deg/s and a 0.02 s step
			// turns the input vector 0.64°. The sign flips while reversing, so steering follows
			// the direction of travel.
			turnAmount = _angVelInputVec * inAirMultiplier * inCollisionMultiplier * Time.deltaTime * Mathf.Clamp( _steerInput * ( _reversing ? -1 : 1 ), -1, 1 );

			Quaternion rotateAmount = Quaternion.AngleAxis( turnAmount, Vector3.up );
			
			//apply the 'delta' to the input vector
			_inputVec = rotateAmount * _inputVec;
		}
		//otherwise, rotate toward the forward
		else
		{
			deltaAngle = Vector3.Angle( _inputVec, transform.forward );	// generate the angle based on the two and their direction
			if( deltaAngle >= _cAngleArriveRange )
			{
				// With no steer input, the input vector returns to the vehicle's forward at twice
				// the steering rate. The turn is capped at the remaining angle so it never
				// overshoots.
				turnAmount = Mathf.Min( _angVelInputVec * inAirMultiplier * inCollisionMultiplier * Time.deltaTime * 2.0f, deltaAngle );

				//move towards the dir, no backwards movement
				_inputVec = Vector3.RotateTowards( _inputVec, transform.forward, turnAmount * Mathf.Deg2Rad, 1.0f );
			}
		}
	
		//apply the line marker
		_steeringVec = _inputVec;

		// test if we are within the track and if so apply the prefered vector
		if( _pIsTending && !_pJustCollided )
		{
			tendingMoveWeight = _tendingHandler.GetTendingVectorAndWeight( ref tendingMove );

			if( tendingMoveWeight > 0.0f )
			{
				// The weight scales the angle to close, so weight 0.5 with a 30° gap rotates the
				// steering vector 15° toward the tending direction. _inputVec itself stays as the
				// player set it.
				deltaAngle = Vector3.Angle( _inputVec, tendingMove ) * tendingMoveWeight;	// generate the angle based on the two and their direction

				// apply a steering bias towards there if we have some space, basically the holder is prefering the direction the tending wants, but if the player puts in the required intent then it works too
				_steeringVec = Vector3.RotateTowards( _inputVec, tendingMove, deltaAngle * Mathf.Deg2Rad, 1.0f );
			}
		}

		// generate the angle to rotation
		deltaAngle = Vector3.Angle( _moveVec, _steeringVec );	// generate the angle based on the two and their direction 
		if( deltaAngle >= _cAngleArriveRange )
		{
			// The move vector chases the steering vector at _angVelMove deg/s, capped at the
			// remaining angle.
			turnAmount = Mathf.Min( _angVelMove * inAirMultiplier * inCollisionMultiplier * Time.deltaTime, deltaAngle );

			//move towards the dir, no backwards movement
			_moveVec = Vector3.RotateTowards( _moveVec, _steeringVec, turnAmount * Mathf.Deg2Rad, 1.0f );
		}

		// ok, we have the move, but lets make sure the result is in the expected positiom
		// if we are in a turn, then we want to limit the vectors to a certain amount, otherwise were in 'free space' and should probably respawn
		LimitMovementVectors();

		//and repeat for the tending vector between the wheel direction and the move vector
		deltaAngle = Vector3.Angle( transform.forward, _moveVec );	// generate the angle based on the two and their direction
		// True when the move vector is to the vehicle's left, which makes the rotation about up
		// negative.
		bool rightOrLeft = Vector3.Dot( transform.right, _moveVec ) < 0.0f;

		// modify the orientation so that when the vehicle is leaning, it becomes smoother
		float orientationScaleRate = _angVelOri * ( deltaAngle / ( _maxAngleFromSpline * 0.5f ) );
		orientationScaleRate = Mathf.Clamp( orientationScaleRate, 0.0f, _angVelOri );

		if( deltaAngle >= _cAngleArriveRange )
		{
			turnAmount = Mathf.Min(  orientationScaleRate * inAirMultiplier * inCollisionMultiplier * Time.deltaTime, deltaAngle );
			if( rightOrLeft )
			{
				turnAmount *= -1;
			}

			//set up the turn, there wasn't any turn rotation I could see, so we're setting the rotation basically using a LERP
			transform.RotateAround( _rotationPoint.position, _rotationPoint.up, turnAmount );
		}
	}

	// forcefully put the vehicle in the set orientation, basically we add up all the orientation forces and then just add them directly along the vectors
	public void ForceOrientation( Vector3 forward )
	{
		// if we arent normal then normalise
		if( forward.sqrMagnitude != 1.0f )
		{
			// A zero vector stays zero after Normalize.
			forward.Normalize();
		}

		// set the input vectors instantly
		_inputVec = forward;
		_steeringVec = forward;
		_moveVec = forward;

		// this first step is how much anymore we need to rotate to be facing
		float turnAmount = Vector3.Angle( transform.forward, _moveVec );
		bool rightOrLeft = Vector3.Dot( transform.right, _moveVec ) < 0.0f;
		if( rightOrLeft )
		{
			turnAmount *= -1;
		}
		// The whole remaining angle is applied at once, unlike the rate-limited turn in steering.
		transform.RotateAround( _rotationPoint.position, _rotationPoint.up, turnAmount );

		// make the model lean
        _model.localEulerAngles = Vector3.forward * Mathf.SmoothDampAngle( _model.localEulerAngles.z,  Mathf.Clamp( turnAmount * ( rightOrLeft ? 1 : -1 ) * 3.0f, -30.0f, 30.0f ), ref _leanVelocity, 0.0f, 500.0f, Time.deltaTime );
	}

	// forceful, but this is for when we want the vehicle to be forward
	public void ForceMovementVectors( Vector3 forward )
	{
		// if we arent normal then normalise
		if( forward.sqrMagnitude != 1.0f )
		{
			forward.Normalize();
		}

		// set the input vectors instantly
		_inputVec = forward;
		_steeringVec = forward;
		_moveVec = forward;
	}

	// when steering we need to limit the movement vectors, only when tending
	private void LimitMovementVectors()
	{
		if( !_pIsTending )
		{
			return;
		}

		_currentSplinePos = new Vector3();
		_currentSplineDir = new Vector3();
		_currentMaxVectorLeft = new Vector3();
		_currentMaxVectorRight = new Vector3();

		// generate stuff for the asserts, they will also be used for the vector modifications
		_currentSplinePos = _tendingHandler._pCurrentSplinePositionActual;
		_currentSplineDir = _tendingHandler._pCurrentSplineDirection;

		// generate the offset vectors, we can calulate this right away, it doesnt change
		Vector3 tempRight = Vector3.Cross( _currentSplineDir, Vector3.up );
		// A positive angle about up turns clockwise seen from above, so this edge lies to the
		// right of the spline.
		Quaternion directionMod = Quaternion.AngleAxis( _maxAngleFromSpline, Vector3.up );
		_currentMaxVectorRight = directionMod * _currentSplineDir;

		// same for the left, just need the negative of the up vector
		directionMod = Quaternion.AngleAxis( -_maxAngleFromSpline, Vector3.up );
		_currentMaxVectorLeft = directionMod * _currentSplineDir;

		// now apply the constraints
		// apply the constraints to the input vec and steering vec
		bool rightOrLeft = Vector3.Dot( tempRight, _inputVec ) >= 0.0f;	// test if the input vector is to the right or left, positive is to the left
		// Any vector beyond the allowed cone is snapped onto the nearer edge, which is a flat
		// vector rotated about world up from the spline direction.
		if( Vector3.Angle( _currentSplineDir, _inputVec ) > _maxAngleFromSpline )
		{
			// if the speeder is left then take the left vector, otherwise take the right
			_inputVec = rightOrLeft ? _currentMaxVectorLeft : _currentMaxVectorRight;
		}

		rightOrLeft = Vector3.Dot( tempRight, _steeringVec ) >= 0.0f;
		if( Vector3.Angle( _currentSplineDir, _steeringVec ) > _maxAngleFromSpline )
		{
			_steeringVec = rightOrLeft ? _currentMaxVectorLeft : _currentMaxVectorRight;
		}

		// apply the constraints to the move vec
		rightOrLeft = Vector3.Dot( tempRight, _moveVec ) >= 0.0f;
		if( Vector3.Angle( _currentSplineDir, _moveVec ) > _maxAngleFromSpline )
		{
			_moveVec = rightOrLeft ? _currentMaxVectorLeft : _currentMaxVectorRight;
		}
	}

	//turns off the dust emiter
	private void SetupGraphics()
	{
		foreach( Wheel wheel in _aWheels )
		{
			if( wheel._dirtParticles != null )
			{
				// Dirt starts off; UpdateWheelGraphics turns it on with speed.
				wheel._dirtParticles.emissionRate = 0;
			}
		}

		if( _rotationPoint == null )
		{
			Debug.LogWarning( "VehicleEngine::SetupGraphics - " + name + " - no rotation point has been defined in the editor, setting our base transform as default." );
			// Steering rotations pivot on the vehicle itself when no point is set.
			_rotationPoint = transform;
		}
	}

	//takes the current speed and lines the graphics up to it
	public void UpdateWheelGraphics( Vector3 localVelocity )
	{
		foreach( Wheel wheel in _aWheels )
		{
			if( wheel._wheelGraphic == null )
				continue;

			WheelCollider col = wheel._collider;
			WheelHit collidingGround = new WheelHit();
			float groundSpeedMagnitude = 0.0f;
			
			//fx
			if( col.GetGroundHit( out collidingGround ) )
			{
				wheel._wheelVelo = rigidbody.GetPointVelocity( collidingGround.point );
				wheel._groundSpeed = wheel._wheelGraphic.InverseTransformDirection( wheel._wheelVelo );
				groundSpeedMagnitude = wheel._groundSpeed.magnitude;

				if( wheel._dirtParticles != null )
				{
					if( groundSpeedMagnitude >= 2.0f )
					{
						// Emission is speed fraction × 5, and anything under 1 is cut to 0, so
						// dirt only shows above a speed fraction of 0.2.
						wheel._dirtParticles.startSpeed = _speedFraction * 5;
						wheel._dirtParticles.emissionRate = _speedFraction * 5;
						if( wheel._dirtParticles.emissionRate < 1 )
						{
							wheel._dirtParticles.emissionRate = 0;
						}
					}
					else
					{
						wheel._dirtParticles.emissionRate = 0;
					}
				}

				wheel._previousGroundSpeed = wheel._groundSpeed;
			}
			else
			{
				if( wheel._dirtParticles != null )
				{
					wheel._dirtParticles.emissionRate = 0;
				}

				//if we're off the ground, then we need to use the last recored speed to calculate the wheelspin rotation, and then bring it down towards the wheel just to get rid of that missmatch
				if( !wheel._driveWheel || _throttleInput == 0.0f )
				{
					wheel._wheelVelo *= _cNonDriveWheelInAirSlowDownRate;
				}
				else //otherwise lets slow the wheels down a bit when we're in the air
				{
					wheel._wheelVelo *= _cNonDriveWheelInAirSlowDownRate * ( 1.0f - _throttleInput );
				}
			}

			//wheel steering, first we need to work out the current steering that the visual wheel is actually on
			if( wheel._steerWheel && Time.timeScale > 0.0f )
			{
				// The visual steer is the body-to-move angle, signed by side and reduced per
				// wheel. It is converted to radians because the two-argument RotateAround takes
				// radians.
				float steerWheelAngle = Vector3.Angle( transform.forward, _moveVec ) * Mathf.Sign( Vector3.Dot( transform.right, _moveVec ) ) * wheel._steerWheelVisualTurnReduction * Mathf.Deg2Rad;

				// The previous angle is undone before the new one is applied, so rotations do not
				// accumulate frame over frame.
				wheel._wheelGraphic.RotateAround( transform.up, -wheel._previousSteeringAngle ); //set it back to zero
				wheel._wheelGraphic.RotateAround( transform.up, steerWheelAngle );
				wheel._previousSteeringAngle = steerWheelAngle;
			}
			
			//only rotate the wheel that's on the track, however wheelSpin should be exact, so to get around this we give the wheel graphic the speed
			float forwardSign = ( localVelocity.z ) > 0.0f ? 1.0f : -1.0f;
			// Spin rate is ground speed over wheel radius in rad/s. 10 m/s on a 0.4 radius gives
			// 25 rad/s, about 1432°/s. The direction follows the vehicle's forward velocity.
			wheel._wheelGraphic.Rotate( Vector3.right, forwardSign * ( groundSpeedMagnitude / _cWheelRadius ) * Mathf.Rad2Deg * Time.deltaTime );
		}
	}

	// resets the changed values that may happen in gampley, so that out values are always correct
	public void ResetWheelFrictionValues()
	{
		SetupWheelColliders();

		foreach( Wheel wheel in _aWheels )
		{
			// The initial curves were stored by reference, not copied, so this restores only curve
			// objects that were replaced. Field edits made to the shared objects are not undone.
			wheel._frictionForwards = wheel._pFrictionForwardInitial;
			wheel._frictionSidways 	= wheel._pFrictionSidwaysInitial;

			if( wheel._collider != null )
			{
				wheel._collider.forwardFriction = wheel._frictionForwards._pWheelFrictionCurve;
				wheel._collider.sidewaysFriction = wheel._frictionSidways._pWheelFrictionCurve;
			}
		}
	}

	/// Utility methods
	public float MilesPerHourToMetersPerSecond( float mph )
	{
		// Exact miles-per-hour to metres-per-second factor, so 100 mph becomes 44.704 m/s.
		const float cFactor = 0.44704f;
		return mph * cFactor;
	}

	private 	void AddBoost_Chi()
	{
		if( _boostDebugRendering ) Debug.Log( "Chi boost" );

		// WE'RE BOOSTING CHI
		VehicleChiHandler._pInstance.OnBoost( );

		// grow the engine power according to the character, ( speedor gets LESS MORE APPARENTLY )
		if( GlobalInGameData._currentSpeedor == GlobalDefines.CHARACTERS.CROC_CRUG || GlobalInGameData._currentSpeedor == GlobalDefines.CHARACTERS.SPEEDOR1 )
		{
			// These two characters get half the chi boost: +100 instead of +200 by default. The
			// total is capped at _boostEngineForceMax.
			_boostPowerCumulative = Mathf.Clamp( _boostPowerCumulative + _boostEngineForceChi * 0.5f, 0.0f, _boostEngineForceMax );
		}
		else
		{
			_boostPowerCumulative = Mathf.Clamp( _boostPowerCumulative + _boostEngineForceChi, 0.0f, _boostEngineForceMax );
		}

		// then add the auto throttle bonus, this isnt stacked as the rip cord is channeled through chi so we cannot really ever get it.
		if( _rip != null )
		{
			// Rip power is scaled by the auto throttle range, so the throttle gain stays within
			// the band above the minimum.
			_AddBoostBase( _rip._pRipPower * _autoThrottleRange );
		}
	}

	public void 									AddBoost_Rip( float power )
	{
		if( _boostDebugRendering ) Debug.Log( "Rip boosted with power " + power );

		// if the race hasnt started then start it here, rigbody constraints wont effect us since we have yet to set the constraints from start IF
		// this is the case
		if( !GlobalInGameData._pRaceStarted )
		{
			// A rip pull can be what starts the race. Replacing the constraints lifts the position
			// freeze set in Start.
			GlobalInGameData._pRaceStarted = true;
			Rigidbody rb = GetComponent<Rigidbody>();
			if( rb != null )
			{
				rb.constraints = RigidbodyConstraints.FreezeRotation;
			}
		}

		// apply the change to the engine force, ONLY if the power is > 0
		if( power > 0.0f )
		{
			// first, we add the set 
			_boostPowerCumulative = Mathf.Clamp( _boostPowerCumulative + _boostEngineForceRip, 0.0f, _boostEngineForceMax );

			// next and now that we know what the factor is range wise, we add that in as well.
			_AddBoostBase( _autoThrottleRange * power );
		}
	}

	/// \brief takes the given throttle boost amount and adds it onto our throttle, also sets the boost time
	private void _AddBoostBase( float autoThrottleBoost )
	{
		// first, find out how much longer we will boost for, once this fraction is passed then we clamp it back to the set
		float maxPower = _boostDurationMin + ( _boostDurationMax - _boostDurationMin ) * ( 1.0f - GlobalInGameData._pRipCordProportion );

		// now we add that to the boost time, but only if it will be higher, again if we boosted for 5 ( _boostDurationMax ") x while our base is 2 ( _boostDurationMin )
		// then we arent going to get 5 + maxpower...
		_boostDurationCurrent = Mathf.Max( maxPower, _boostTimer );
		// The duration is min + (max - min) × (1 - rip proportion): with 1 s, 2 s and a proportion
		// of 0.25 it is 1.75 s. Taking the max with the remaining timer means a new boost never
		// shortens a running one. Refilling the timer restarts the taper from full strength.
		_boostTimer = _boostDurationCurrent;

		// boost the auto throttle here, its the added factor on the boost, plus everything, this will add mulitple throttles the more you press, obviously this has a 
		// reverse effect since we will know how long that extra time is until the chi timer has run out
		_autoThrottleValue = Mathf.Clamp01( _autoThrottleValue + autoThrottleBoost );

		// notify the rip cord that we have been rip cord'd, this stops the rip cord updating for a bit
		if( _rip != null )
		{ 
			_rip.OnRipPulled();
		}

		// boost sound
		if( SoundManager.Instance != null )
			SoundManager.Instance.PlayOneShot3DSound( "Veh_Rip_01", transform.position, true );

		// good point, if we have a collision handler then do the following
		if( _collisionHandler != null )
		{
			_collisionHandler.ArtificiallySetStudTimer();
		}
	}

	public void SetDirtEmitter( GameObject newSystem )
	{
		//first get rid of the old one, we can have multiple dust emitters, depending on the wheel count
		Destroy( _dust );
		
		ParticleSystem system = null;
		if( newSystem )
		{
			// The old emitter is already destroyed when a prefab without a ParticleSystem is
			// rejected.
			if( !newSystem.GetComponent<ParticleSystem>() ) return;

			//create and set up the dust emitter
			_dust = (GameObject) Instantiate( newSystem, transform.position + Vector3.up * 0.2f, transform.rotation );
			_dust.transform.parent = transform;

			system = _dust.GetComponent<ParticleSystem>();
		}

		foreach( Wheel wheel in _aWheels )
		{
			// A single emitter is shared by all wheels, and passing null clears it from each one.
			wheel._dirtParticles = system;
		}
	}

	// on hitting the ground
	private void OnHitGround( Vector3 velocity )
	{
		if( _animHandler != null )
		{
			_animHandler.OnLand();
		}

		// land sound
		if( SoundManager.Instance != null )
		{
			SoundManager.Instance.PlayOneShot3DSound( "Veh_Land", transform.position );
		}

		SpawnSparks( transform.position, Vector3.up * 0.5f - transform.forward, false, true );
	}

	/// <summary>
	/// Each hit drops the auto throttle by a third of its range (0.5 × 0.333 ≈ 0.167 by default),
	/// never below the minimum. A drag of 0.8 keeps 80% of the velocity.
	/// </summary>
	public void DecreaseAutoThrottleWithImpact( float drag )
	{
		// decrease the auto throttle amount when crashing
		_autoThrottleValue = Mathf.Clamp( _autoThrottleValue - _autoThrottleRange * _cAutoThrottleDecreaseOnCollision, _minAutoThrottlePercent, 1 );

		// cop some speed off when we hit stuff, incase the stuff is like a vehicle
		rigidbody.velocity *= drag;
	}

	public void DecreaseAutoThrottle(  )
	{
		// decrease the auto throttle amount when crashing
		_autoThrottleValue = Mathf.Clamp( _autoThrottleValue - _autoThrottleRange * _cAutoThrottleDecreaseOnCollision, _minAutoThrottlePercent, 1 );
	}

	// spawns sparks using the default sparks object and popping it at the given location, with the given velocity, inheriting or not the current velocoty of the vehicle
	public void SpawnSparks( Vector3 position, Vector3 direction, bool doInheritVelocity = true, bool blue = false )
	{
		// how much velocity should be inherited
		Vector3 veloRatio = Vector3.right * rigidbody.velocity.x + Vector3.forward * rigidbody.velocity.z;
		string particlename = blue ? "SparksBlue" : "Sparks";

		// Only horizontal velocity is inherited, and the spawn point is offset by 5% of it. The
		// 0.05 reuses _cMinSpeedoPercent.
		GameObject temp = ((GameObject) Instantiate( Resources.Load( particlename ), position + veloRatio * _cMinSpeedoPercent, new Quaternion() ) );
		temp.transform.parent = transform;
		// The spark prefab must carry a legacy ParticleEmitter.
		temp.GetComponent<ParticleEmitter>().localVelocity = direction.normalized * 10 + ( doInheritVelocity ? veloRatio : Vector3.zero );
	}

	//debug for visual assistance
	private void DebugRendering()
	{
		//can't render if we're not in debug
		if( !_physicsDebugRendering && !_movementDebugRendering )
		{
			return;
		}

		Vector3 startPos = transform.position + new Vector3( 0, 1, 0 );
		float length = _cStationaryTime;

		// physics stuff
		if( _physicsDebugRendering )
		{
			Debug.DrawLine( startPos, startPos + transform.forward * length, Color.blue, 0 );
			Debug.DrawLine( startPos, startPos + transform.up * length, Color.green, 0 );
			Debug.DrawLine( startPos, startPos + transform.right * length, Color.red, 0 );
		}

		// movement information
		if( _movementDebugRendering )
		{
			// intent stuff
			Debug.DrawLine( startPos, startPos + transform.forward * length, Color.green, 0 );
			Debug.DrawLine( startPos, startPos + _steeringVec * length, Color.red, 0 );
			Debug.DrawLine( startPos, startPos + _inputVec * length, Color.cyan, 0 );
			Debug.DrawLine( startPos, startPos + _moveVec * length, Color.yellow, 0 );

			// restriction constraints
			if( _pIsTending )
			{
				Debug.DrawLine( startPos, startPos + _currentSplineDir * length, Color.white, 0 );
				Debug.DrawLine( startPos, startPos + _currentMaxVectorLeft * length, Color.white, 0 );
				Debug.DrawLine( startPos, startPos + _currentMaxVectorRight * length, Color.white, 0 );
			}
		}
	}
};
