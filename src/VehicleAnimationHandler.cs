/*
 * Drives a vehicle model's legacy Animation component and its local tilt from the state of a
 * VehicleEngine found on the root object. A static table indexed by ANIMS gives each clip's name,
 * layer, wrap mode and blend mode, and Start pushes those into the animation states before
 * starting the idle and lean clips. Each Update sets the turn direction, reweights the two idles
 * and scrubs the left-right and forward-back lean clips by setting their normalized time. Each
 * FixedUpdate eases bank and drift angles and writes them to the model root. Engine callbacks add
 * a landing lean or cross-fade into one-shot hit, win and lose clips.
 */
using UnityEngine;

public class VehicleAnimationHandler : MonoBehaviour
{
	/// <summary>
	/// Values index _animData directly, so their order must match the table; FIRST_ANIM and
	/// FORWARD_TO_BACK both equal 0, and NUM_ANIMS is the count used as the upper bound in every
	/// range check.
	/// </summary>
	public enum ANIMS
	{
		FIRST_ANIM = 0,
		FORWARD_TO_BACK = 0,
		LEFT_TO_RIGHT,
		IDLE,
		IDLE_FAST,
		HIT_FROM_FRONT,
		HIT_FROM_LEFT,
		HIT_FROM_RIGHT,
		WIN,
		LOSE,
		NUM_ANIMS
	}
	
	//methods to get anim data back out of the internal anim structures
	public string Name( ANIMS anim )
	{
		// The public overloads cast the enum and forward to the private int versions, which Start
		// also calls with plain loop indices.
		return Name( (int)anim );
	}	
	private string Name( int anim )
	{
		// An id outside 0..NUM_ANIMS-1 logs an error and returns a marker string instead of
		// throwing; the other lookups below follow the same pattern with their own fallback
		// values.
		if( anim >= 0 && anim < (int)ANIMS.NUM_ANIMS )
		{
			return _animData[anim]._name;
		}
		
		Debug.LogError( "VehicleAnimationHandler::Name - invalid name id passed into function. " );
		return "Invalid Name";
	}
	
	public int Layer( ANIMS anim )
	{
		return Layer( (int)anim );
	}	
	private int Layer( int anim )
	{
		if( anim >= 0 && anim < (int)ANIMS.NUM_ANIMS )
		{
			return _animData[anim]._layer;
		}
		
		Debug.LogError( "VehicleAnimationHandler::Layer - invalid name id passed into function. " );
		return -999;
	}
	
	
	public AnimationBlendMode Blend( ANIMS anim )
	{
		return Blend( (int)anim );
	}	
	private AnimationBlendMode Blend( int anim )
	{
		if( anim >= 0 && anim < (int)ANIMS.NUM_ANIMS )
		{
			return _animData[anim]._blendMode;
		}

		Debug.LogError( "VehicleAnimationHandler::Blend - invalid name id passed into function. " );
		return AnimationBlendMode.Additive;	
	}
	
	
	public WrapMode Wrap( ANIMS anim )
	{
		return Wrap( (int)anim );
	}
	private WrapMode Wrap( int anim )
	{
		if( anim >= 0 && anim < (int)ANIMS.NUM_ANIMS )
		{
			return _animData[anim]._wrapMode;
		}
		
		Debug.LogError( "VehicleAnimationHandler::Wrap - invalid name id passed into function. " );
		return WrapMode.Once;
	}
	
	/// <summary>
	/// One row of clip configuration: the state name looked up on the Animation component, plus the
	/// layer, wrap mode and blend mode that Start applies to that state.
	/// </summary>
	internal struct AnimData
	{
		internal string _name;
		internal int _layer;
		internal WrapMode _wrapMode;
		internal AnimationBlendMode _blendMode;
		
		internal AnimData( string name, int layer, WrapMode wrap, AnimationBlendMode blend )
		{
			_name = name;
			_layer = layer;
			_wrapMode = wrap;
			_blendMode = blend;
		}
	}
	
	//store configs here, in the same order as ANIMS
	private static readonly AnimData[] _animData =
	{
		new AnimData( "forward_to_back",	1,	WrapMode.ClampForever,	AnimationBlendMode.Blend ),
		new AnimData( "left_to_right",		1,	WrapMode.ClampForever,	AnimationBlendMode.Blend ),
		new AnimData( "idle",				2,	WrapMode.Loop,			AnimationBlendMode.Additive ),
		new AnimData( "idle_fast",			2,	WrapMode.Loop,			AnimationBlendMode.Additive ),
		new AnimData( "hit_from_front",		4,	WrapMode.Once,			AnimationBlendMode.Blend ),
		new AnimData( "hit_from_left",		4,	WrapMode.Once,			AnimationBlendMode.Blend ),
		new AnimData( "hit_from_right",		4,	WrapMode.Once,			AnimationBlendMode.Blend ),
		new AnimData( "win",				5,	WrapMode.Once,			AnimationBlendMode.Blend ),
		new AnimData( "lose",				5,	WrapMode.Once,			AnimationBlendMode.Blend )
	};
	
	/// <summary>
	/// Next clip for the debug click in Update; it starts at HIT_FROM_FRONT and, being static, is
	/// shared by every handler instance.
	/// </summary>
	private static ANIMS anim = ANIMS.HIT_FROM_FRONT;
	
	#region booleans
	//debug booleans
	[SerializeField] private bool _vehiclaAnimationDebugRendering = false;
	#endregion
	
	#region Transforms
	/// <summary>
	/// When set, this transform is added as a mixing transform to both idle states, so the idles
	/// drive only that transform and its children.
	/// </summary>
	[SerializeField] private Transform _idleAnimTransform;
	/// <summary>
	/// Receives the bank and drift angles as its local Euler angles on every FixedUpdate.
	/// </summary>
	[SerializeField] private Transform _speedorModelRoot;
	#endregion
	
	#region shit doo dahs
	/// <summary>
	/// Every per-frame method returns early through this check when no engine was found, so none of
	/// them dereference a null _engine.
	/// </summary>
	bool _pShouldUpdate
	{
		get{ return( _engine != null ); }
	}
	float _pTimeStep
	{
		// Inside FixedUpdate Unity reports Time.deltaTime as the fixed step, so this one property
		// serves both the lean code in Update and the tilt code in FixedUpdate.
		get{ return( Time.deltaTime ); }
	}
	/// <summary>
	/// Set each Update from which side of the vehicle the move vector points to; read by the lean
	/// methods and by the FixedUpdate tilt methods.
	/// </summary>
	bool _turningRight = true;
	float _speedPrev = 0f;
	float _speedCurrent = 0f;
	/// <summary>
	/// For each lean pair, x is the target normalized time (0.5 is neutral) and y is the clip
	/// weight kept within _cWeightBounds; _additionalForwardBackData holds an extra lean and weight
	/// set by OnLand that decay each frame.
	/// </summary>
	Vector2 _desiredLeftRightData = Vector2.zero;
	Vector2 _desiredForwardBackData = Vector2.zero;
	Vector2 _additionalForwardBackData = Vector2.zero;
	/// <summary>
	/// Rotations in degrees: y is drift, z is bank and x is never changed; desired holds the
	/// clamped target and actual is eased toward it and applied to the model.
	/// </summary>
	Vector3 _desiredLocalRotations = Vector3.zero;
	Vector3 _actualLocalRotations = Vector3.zero;
	#endregion
	
	#region constants
	/// <summary>
	/// Looked up on the root object; while it is null, nothing is updated.
	/// </summary>
	VehicleEngine _engine;
	const float _cChallengePercentBad = 0.5f;
	const float _cChallengePercentGood = 0.95f;
	/// <summary>
	/// Cosine of 45 degrees, so contacts within 45 degrees of forward count as front hits.
	/// </summary>
	const float _cForwardCollisionCos = 0.7071f;
	const float _cTweenShort = 0.2f;
	const float _cTweenMedium = 0.35f;
	const float _cTweenLong = 0.5f;	
	const float _cLandingForwardleanBump = -1.25f;
	const float _cBankMaxAngle = 40.0f;
	const float _cBankSpeedMax = 70.0f;
	const float _cBankAngleMultiplier = 1.5f;
	const float _cDriftMaxAngle = 20.0f;
	const float _cDriftStartAngle = 1.0f;
	const float _cDriftSpeedMax = 60.0f;
	const float _cDriftAngleMultiplier = 2.5f;
	const float _cAccelerationMax = 1.0f;
	const float _cLeanMaxAngle = 20.0f;//in degrees
	/// <summary>
	/// x caps how fast normalized time may change and y how fast the weight may change, used by the
	/// matching lean method.
	/// </summary>
	readonly Vector2 _cLeanSpeedMaxRightLeft = new Vector2( 1.0f, 6.0f );//animation time per second, units per second.
	readonly Vector2 _cLeanSpeedMaxForwardBack = new Vector2( 2.0f, 10.0f );//animation time per second, units per second
	/// <summary>
	/// Shared weight range for both lean clips.
	/// </summary>
	readonly Vector2 _cWeightBounds = new Vector2( 0.025f, 5.0f );//0- low bound, 1- high bound
	#endregion
	
	public void Awake()
	{
		_engine = transform.root.gameObject.GetComponent<VehicleEngine>();
	}
	void Start()
	{
		// Repeats the Awake lookup in case it returned null.
		if( _engine == null )
		{
			_engine = transform.root.gameObject.GetComponent<VehicleEngine>();
		}
		
		// Without an engine, Start returns before touching any animation state, and every update
		// method also returns early.
		if( !_pShouldUpdate )
		{
			Debug.LogWarning( "VehicleAnimationHandler::Start - " + gameObject.name + " - the animation handler cant find the engine, no animations will be updated." );
			return;
		}
		
		// Resets the smoothing state so the first frames ease from neutral rather than from
		// leftover values.
		_turningRight = false;
		_speedCurrent = _speedPrev = _engine._pCurrentSpeed;
		_desiredLeftRightData = Vector2.zero;
		_desiredForwardBackData = Vector2.zero;
		_additionalForwardBackData = Vector2.zero;
		_desiredLocalRotations = Vector3.zero;
		_actualLocalRotations = Vector3.zero;
		
		
		//setup animation
		animation.playAutomatically = false;
		// Autoplay is off and everything is stopped so this script alone decides which states run;
		// each configured state is then disabled until enabled below.
		animation.Stop();
		for( int animLoop = 0; animLoop < (int)ANIMS.NUM_ANIMS; animLoop++ )
		{
			// Each table row is applied to the state of the same name; a clip missing from the
			// component is only logged here rather than stopping Start.
			if( animation[Name(animLoop)] != null )
			{	
				animation[Name(animLoop)].layer		= Layer(animLoop);
				animation[Name(animLoop)].blendMode	= Blend(animLoop);
				animation[Name(animLoop)].wrapMode	= Wrap(animLoop);
				animation[Name(animLoop)].enabled	= false;
			}
			else
			{
				Debug.LogError( "VehicleAnimationHandler::Start - we cant find one of the anim states, we will have anim errors, possibly fatal. anim name: " + Name( animLoop ) );
			}
		}
		
		// Layer 2 holds both idles; syncing it keeps the two loops in step while UpdateIdles
		// shifts weight between them.
		animation.SyncLayer( Layer( ANIMS.IDLE ) );
		
		// IDLE starts at full weight and IDLE_FAST at zero; from then on UpdateIdles splits a
		// total weight of 1 between them.
		animation[Name(ANIMS.IDLE)].enabled = true;
		animation[Name(ANIMS.IDLE)].weight = 1f;
		if( _idleAnimTransform != null )
		{
			animation[Name(ANIMS.IDLE)].AddMixingTransform( _idleAnimTransform );
		}
		
		animation[Name(ANIMS.IDLE_FAST)].enabled = true;
		animation[Name(ANIMS.IDLE_FAST)].weight = 0f;
		if( _idleAnimTransform != null )
		{
			animation[Name(ANIMS.IDLE_FAST)].AddMixingTransform( _idleAnimTransform );
		}
		
		animation[Name(ANIMS.FORWARD_TO_BACK)].enabled = true;
		// Speed 0 freezes the lean clips so normalizedTime acts as a scrub position: 0.5 is the
		// neutral midpoint, 0 and 1 the two extremes.
		animation[Name(ANIMS.FORWARD_TO_BACK)].speed = 0f;
		animation[Name(ANIMS.FORWARD_TO_BACK)].weight = 1f;
		animation[Name(ANIMS.FORWARD_TO_BACK)].normalizedTime = 0.5f;
		
		animation[Name(ANIMS.LEFT_TO_RIGHT)].enabled = true;
		animation[Name(ANIMS.LEFT_TO_RIGHT)].speed = 0f;
		animation[Name(ANIMS.LEFT_TO_RIGHT)].weight = 1f;
		animation[Name(ANIMS.LEFT_TO_RIGHT)].normalizedTime = 0.5f;
		
		PlayOneShotAnim( ANIMS.WIN, _cTweenMedium );
	}
		
	#region update
	void Update()
	{
		if( !_pShouldUpdate )
		{
			return;
		}
		
		// A non-negative dot of vehicle right with the move vector counts as a right turn, so
		// straight-ahead movement is treated as turning right.
		_turningRight = ( Vector3.Dot( _engine.transform.right, _engine._pMoveVector ) >= 0.0f );
		_speedPrev = _speedCurrent;
		_speedCurrent = _engine._pCurrentSpeed;
		
		
		// The lean methods read _turningRight set above, so this assignment must stay before them.
		UpdateIdles();
		UpdateLeanLeftRight();
		UpdateLeanFrontBack();
		
		
		// Debug aid: each left click plays the current clip and advances it; after LOSE it wraps
		// back to HIT_FROM_FRONT, cycling through the hit, win and lose clips.
		if( _vehiclaAnimationDebugRendering && Input.GetMouseButtonDown( 0 ) )
		{					
			PlayOneShotAnim( anim, _cTweenMedium );
			anim = (ANIMS)( (int)anim + 1 );			
			if( anim == ANIMS.NUM_ANIMS )
			{
				anim = ANIMS.HIT_FROM_FRONT;
			}
		}
	}
	void FixedUpdate()
	{
		if( !_pShouldUpdate )
		{
			return;
		}
		
		// Both tilt methods write only into _actualLocalRotations, and the result reaches the
		// model in the single assignment below.
		UpdateBanking();
		UpdateDrifting();
	
		_speedorModelRoot.localEulerAngles = _actualLocalRotations;
	}
	
	void UpdateIdles()
	{
		// Speed counts double against boost and the sum is scaled by a third, e.g. speed fraction
		// 0.6 and boost fraction 0.3 give (1.2 + 0.3) x 0.33333 = 0.5, so each idle gets weight
		// 0.5; the clamp keeps the pair summing to 1.
		float tempIdleFastWeight = _engine._pSpeedFraction * 2.0f;
		tempIdleFastWeight += _engine._pBoostFraction;
		tempIdleFastWeight = Mathf.Clamp( tempIdleFastWeight * 0.33333f, 0.0f, 1.0f );
		
		animation[Name(ANIMS.IDLE)].weight		= 1.0f - tempIdleFastWeight;
		animation[Name(ANIMS.IDLE_FAST)].weight	= tempIdleFastWeight;
	}
	
	
	void UpdateLeanLeftRight()
	{
		// Target lean is the steering-to-movement angle over 20 degrees, and the weight target is
		// twice that unsigned value, chased at 6 per second; e.g. 10 degrees turning left gives x
		// = 0.5, weight heading toward 1.0, then x = -0.5, remapped below to (-0.5 + 1) x 0.5 =
		// 0.25.
		_desiredLeftRightData.x = Vector3.Angle( _engine._pSteeringVector, _engine._pMoveVector );
		_desiredLeftRightData.x /= _cLeanMaxAngle;
		_desiredLeftRightData.y = Mathf.MoveTowards( _desiredLeftRightData.y, ( _desiredLeftRightData.x * 2.0f ), ( _cLeanSpeedMaxRightLeft.y * _pTimeStep ) );
				
		if( !_turningRight )
		{
			_desiredLeftRightData.x *= -1.0f;
		}
		
		// Clamping and remapping from -1..1 to 0..1 puts straight ahead on the 0.5 neutral frame.
		_desiredLeftRightData.x = Mathf.Clamp( _desiredLeftRightData.x, -1.0f, 1.0f );
		_desiredLeftRightData.x++;
		_desiredLeftRightData.x *= 0.5f;
		// Normalized time moves at most 1 per second toward its target, so swinging from full left
		// to full right takes one second.
		animation[Name(ANIMS.LEFT_TO_RIGHT)].normalizedTime = Mathf.MoveTowards( animation[Name(ANIMS.LEFT_TO_RIGHT)].normalizedTime, _desiredLeftRightData.x, ( _cLeanSpeedMaxRightLeft.x * _pTimeStep ) );


		// The stored weight itself is clamped, so the next frame's MoveTowards starts inside
		// 0.025..5.
		_desiredLeftRightData.y = Mathf.Clamp( _desiredLeftRightData.y, _cWeightBounds.x, _cWeightBounds.y );
		animation[Name(ANIMS.LEFT_TO_RIGHT)].weight = _desiredLeftRightData.y;
		
		if( _vehiclaAnimationDebugRendering )
		{
			Debug.LogWarning( "LEFTRIGHT - Para:" + animation[Name(ANIMS.LEFT_TO_RIGHT)].normalizedTime + " - Desired Para:" + _desiredLeftRightData.x + " - Weight:" + animation[Name(ANIMS.LEFT_TO_RIGHT)].weight );
		}
	}

	
	void UpdateLeanFrontBack()
	{
		// The base lean is the decaying landing bump; with none it is 0, which maps to the neutral
		// 0.5 frame while the weight eases down to its 0.025 floor.
		_desiredForwardBackData.x = _additionalForwardBackData.x;
		// While boosting, the time target jumps to the 1.0 end and the weight is set straight to
		// its maximum without smoothing.
		if( _engine._pIsBoosting )
		{
			_desiredForwardBackData.x = 1.0f;
			_desiredForwardBackData.y = _cWeightBounds.y;
		}
		else
		{
			_desiredForwardBackData.x /= _cAccelerationMax;
			// The weight target is the lean size plus the extra weight; just after OnLand that is
			// |-1.25| + 5 = 6.25, approached at 10 per second and clamped to 5 below, while the
			// lean -1.25 clamps to -1 and maps to time target 0.
			_desiredForwardBackData.y = Mathf.MoveTowards( _desiredForwardBackData.y, ( Mathf.Abs( _desiredForwardBackData.x ) + _additionalForwardBackData.y ), ( _cLeanSpeedMaxForwardBack.y * _pTimeStep ) );
		
		
			_desiredForwardBackData.x = Mathf.Clamp( _desiredForwardBackData.x, -1.0f, 1.0f );
			_desiredForwardBackData.x++;
			_desiredForwardBackData.x *= 0.5f;
		}
		
		// Normalized time moves at most 2 per second toward the target.
		animation[Name(ANIMS.FORWARD_TO_BACK)].normalizedTime = Mathf.MoveTowards( animation[Name(ANIMS.FORWARD_TO_BACK)].normalizedTime, _desiredForwardBackData.x, ( _cLeanSpeedMaxForwardBack.x * _pTimeStep ) );
		
		
		_desiredForwardBackData.y = Mathf.Clamp( _desiredForwardBackData.y, _cWeightBounds.x, _cWeightBounds.y );
		
		animation[Name(ANIMS.FORWARD_TO_BACK)].weight = _desiredForwardBackData.y;

		if( _vehiclaAnimationDebugRendering )
		{		
			Debug.LogWarning( "FRONTBACK - Para:" + animation[Name(ANIMS.FORWARD_TO_BACK)].normalizedTime + " - Desired Para:" + _desiredForwardBackData.x + " - Weight:" + animation[Name(ANIMS.FORWARD_TO_BACK)].weight );
		}
		
		// The landing extras decay to 0 only after this frame has used them, lean at 2 and weight
		// at 10 per second, so a -1.25 bump fades in about 0.6 seconds.
		if( _additionalForwardBackData.x != 0.0f )
		{
			_additionalForwardBackData.x = Mathf.MoveTowards( _additionalForwardBackData.x, 0.0f, ( _cLeanSpeedMaxForwardBack.x * _pTimeStep ) );
		}
		if( _additionalForwardBackData.y != 0.0f )
		{
			_additionalForwardBackData.y = Mathf.MoveTowards( _additionalForwardBackData.y, 0.0f, ( _cLeanSpeedMaxForwardBack.y * _pTimeStep ) );
		}
	}
	#endregion
	
	#region tilting shit
	void UpdateBanking()
	{
		// Bank grows with the angle between facing and movement, scaled by 1.5, negated for right
		// turns and capped at 40 degrees; e.g. 20 degrees turning right gives -30. The applied
		// angle then moves at most 70 degrees per second.
		_desiredLocalRotations.z = Vector3.Angle( _engine.transform.forward, _engine._pMoveVector );
		_desiredLocalRotations.z *= _cBankAngleMultiplier;
		if( _turningRight )
		{
			_desiredLocalRotations.z *= -1.0f;
		}
		
		_desiredLocalRotations.z = Mathf.Clamp( _desiredLocalRotations.z, -_cBankMaxAngle, _cBankMaxAngle );
		
		_actualLocalRotations.z = Mathf.MoveTowards( _actualLocalRotations.z, _desiredLocalRotations.z, ( _cBankSpeedMax * _pTimeStep ) );
	}
	
	void UpdateDrifting()
	{
		// Drift uses the same angle scaled by 2.5, and anything under 1 degree after scaling
		// (under 0.4 degrees raw) is zeroed; right turns stay positive, the opposite sign to
		// banking.
		_desiredLocalRotations.y = Vector3.Angle( _engine.transform.forward, _engine._pMoveVector );		
		_desiredLocalRotations.y *= _cDriftAngleMultiplier;
		if( _desiredLocalRotations.y < _cDriftStartAngle )
		{
			_desiredLocalRotations.y = 0.0f;
		}
		if( !_turningRight )
		{
			_desiredLocalRotations.y *= -1.0f;
		}
		
		// The Lerp rate grows with the remaining gap, measured before the target is clamped: a 10
		// degree gap gives speed 30, so a 0.02 s step moves actual 60% of the way, and gaps of 20
		// or more use speed 60.
		float diff = Mathf.Abs( _desiredLocalRotations.y - _actualLocalRotations.y );
		diff = Mathf.Clamp( diff, 0.0f, _cDriftMaxAngle );
		float speed = _cDriftSpeedMax * ( diff / _cDriftMaxAngle );

		_desiredLocalRotations.y = Mathf.Clamp( _desiredLocalRotations.y, -_cDriftMaxAngle, _cDriftMaxAngle );
		
		_actualLocalRotations.y = Mathf.Lerp( _actualLocalRotations.y, _desiredLocalRotations.y, ( speed * _pTimeStep ) );
	}
	#endregion
	
	#region global animation functionality
	/// <summary>
	/// StopSameLayer stops other clips on the clip's own layer only; hits sit on layer 4 and
	/// win/lose on layer 5, so they play over the idle and lean layers without stopping them.
	/// </summary>
	public void PlayOneShotAnim( ANIMS anim, float tweenTime = _cTweenMedium, PlayMode mode = PlayMode.StopSameLayer )
	{
		animation.CrossFade( Name( (int)anim ), tweenTime, mode );
	}
	/// <summary>
	/// Only a clip that is playing is faded, by blending its weight to 0 over tweenTime.
	/// </summary>
	public void StopAnim( ANIMS anim, float tweenTime = _cTweenShort )
	{
		if( IsAnimPlaying( anim ) )
		{
			animation.Blend( Name( (int)anim ), 0.0f, tweenTime );
		}
	}
	public bool IsAnimPlaying( ANIMS anim )
	{
		return( animation.IsPlaying( Name( (int)anim ) ) );
	}
	#endregion
	
	#region engine calls
	/// <summary>
	/// A percent at or below 0.5 plays LOSE and one at or above 0.95 plays WIN; results in between
	/// play nothing.
	/// </summary>
	public void OnFinishChallenge( float percent )
	{
		if( percent <= _cChallengePercentBad )
		{
			PlayOneShotAnim( ANIMS.LOSE, _cTweenMedium );
		}
		else if( percent >= _cChallengePercentGood )
		{
			PlayOneShotAnim( ANIMS.WIN, _cTweenMedium );
		}
	}
	
	public void OnTakeOff()
	{}
	
	/// <summary>
	/// Sets a backward lean bump and full extra weight that UpdateLeanFrontBack applies and then
	/// decays.
	/// </summary>
	public void OnLand()
	{
		_additionalForwardBackData.x = _cLandingForwardleanBump;
		_additionalForwardBackData.y = _cWeightBounds.y;
	}
	
	public void OnCollision( Vector3 ourPos, Vector3 collPos )
	{
		// The direction to the contact is flattened onto the horizontal plane and compared with
		// this object's flattened forward and right vectors.
		Vector3 collPosInPlane = collPos - ourPos;
		collPosInPlane.Normalize();
		collPosInPlane.y = 0f;
		collPosInPlane.Normalize();
		
		Vector3 forwardsVector = transform.forward;
		forwardsVector.y = 0f;
		forwardsVector.Normalize();
		
		// Within 45 degrees of forward counts as a front hit; anything else, including hits from
		// behind, goes left or right by the sign against the right vector. Each branch skips a
		// clip that is already playing, so repeated contacts don't restart it.
		if( Vector3.Dot( collPosInPlane, forwardsVector ) >= _cForwardCollisionCos )
		{
			if( !IsAnimPlaying( ANIMS.HIT_FROM_FRONT ) )
			{
				PlayOneShotAnim( ANIMS.HIT_FROM_FRONT, _cTweenMedium );
			}
		}
		else
		{
			Vector3 rightVector = transform.right;
			rightVector.y = 0f;
			rightVector.Normalize();
			
			if( Vector3.Dot( collPosInPlane, rightVector ) >= 0f )
			{
				if( !IsAnimPlaying( ANIMS.HIT_FROM_RIGHT ) )
				{
					PlayOneShotAnim( ANIMS.HIT_FROM_RIGHT, _cTweenMedium );
				}
			}
			else
			{
				if( !IsAnimPlaying( ANIMS.HIT_FROM_LEFT ) )
				{
					PlayOneShotAnim( ANIMS.HIT_FROM_LEFT, _cTweenMedium );
				}
			}
		}
	}
	#endregion
	
	#region gizmos
	
	void OnDrawGizmos()
	{
		if( !_vehiclaAnimationDebugRendering )
			return;
		if( !_pShouldUpdate )
			return;
	}

	#endregion
}
