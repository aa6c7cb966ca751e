using System;
using UnityEngine;

/// <summary>
/// Follow camera registered under eCameraType.FIRST. It uses the same scheme as ChallengeCamera,
/// but scales the yaw and the lean and eases the target position as one vector.
/// </summary>
[Serializable]
public class SplineCamera : BaseCamera
{
    // ************************** //
    // DM Debuggables
    [SerializeField]
    private bool _splineCamDebugRendering;

    // ************************** //
    // Scriptable Variables
    [SerializeField]
    private float _leanAngleMultiplier;
    [SerializeField]
    private float _leanInterpSpeed;

    [SerializeField]
    private float _fovBumpOnBoost;
    [SerializeField]
    private float _fovInterpSpeed;
    
    [SerializeField]
    private float _maxRotation;
    [SerializeField]
    private float _rotationMultiplier;

    [SerializeField]
    private Vector2 _followDistY;
    [SerializeField]
    private Vector2 _followDistZ;

    [SerializeField]
    private Vector3 _targetPosInterpSpeeds;

    [SerializeField]
    private Vector3 _camPosInterpSpeeds;

    // ************************** //
    // Runtime variables

    // Magic numbers
    private const float _cSpeedFractionStartRange = 0.6f;

    /// <summary>
    /// True only while this camera's type is current. While false, the actual values are copied
    /// from the live camera each fixed step.
    /// </summary>
    private bool _currentlyActive;

    // Field of View variables
    private float _fovDesired;
    private float _fovActual;

    // Player Lean
    private float _rotationActual;
    private float _leanDesired;
    private float _leanActual;

    // Camera Position offset
    private Vector3 _camPosDesiredLocal;    // Based at (0, 0, 0)
    private Vector3 _camPosActualLocal;     // This is the one we use to translate the camera in
    private Vector3 _camPosBaseLocal;

    // Target Position offset
    private Vector3 _targetPosDesiredLocal; // Based at the player's snake_end_00 bone
    private Vector3 _targetPosActualLocal;  
    
    // Camera rotation mechanics
    private Vector3 _parentPosWorld;
    /// <summary>
    /// Horizontal direction from the parent to the base camera point; the change between steps
    /// measures the yaw.
    /// </summary>
    private Vector3 _dirFromParentToBaseCamPos;
    private Vector3 _dirFromParentToBaseCamPosPrev;
    private Vector3 _rightVectorPrev;
    /// <summary>
    /// Scratch transform holding the parent's pose plus the accumulated yaw.
    /// </summary>
    private GameObject _dummyObject;

    // ************************** //
    // CONSTRUCTOR
    public SplineCamera() : base( eCameraType.FIRST )
    {
        _minFov = 40f;
        _maxFov = 60f;

        _leanAngleMultiplier = 1f;
        _leanInterpSpeed = 3f;

        _fovBumpOnBoost = 25f;
        _fovInterpSpeed = 35f;
        
        _maxRotation = 50f;
        _rotationMultiplier = 1.15f;

        // x is the offset at rest; y is the offset at full boost (Y) or full speed (Z).
        _followDistY = new Vector2(1.5f, 3f);
        _followDistZ = new Vector2(-2.25f, -3f );
        _targetPosInterpSpeeds = new Vector3(3f, 6f, 6f );
        _camPosInterpSpeeds = new Vector3(0.75f, 1f, 0.75f );
    }

    public override void Start()
    {
        if ( _pParent == null )
            return ;

        if ( _target == null )
            _pTarget = _pParent.transform;

        // Guarded so repeated Start calls reuse one scratch object; DontSave keeps it out of saved
        // scenes.
        if ( _dummyObject == null )
        {
            _dummyObject = new GameObject();
            _dummyObject.hideFlags = HideFlags.DontSave;
        }
        // Variable default value

        _leanActual = _leanDesired = 0f;

        // Get Root parent's world position. We'll need it later.
        _parentPosWorld = _pParent.transform.position;

        // Get target's position in parent's local space 
        _targetPosDesiredLocal = _pParent.transform.InverseTransformPoint( _target.position );
        _targetPosActualLocal = _targetPosDesiredLocal;

        // Set up cam Position
        _camPosDesiredLocal.Set( 0.0f, _followDistY.x, _followDistZ.x );  // Using FollowDist y, z ranges to set a distance to keep from the player
        _camPosActualLocal    = _camPosDesiredLocal;
        _camPosBaseLocal      = _camPosDesiredLocal;

        _dirFromParentToBaseCamPos = _pParent.transform.TransformPoint( _camPosBaseLocal ) - _parentPosWorld;
        // Zeroing Y means only horizontal turning contributes to the angle.
        _dirFromParentToBaseCamPos.y = 0.0f;

        // Seeding the previous values makes the first step's turn angle zero.
        _dirFromParentToBaseCamPosPrev = _dirFromParentToBaseCamPos;
        _rightVectorPrev               = _pParent.transform.right;

        // Calculate FOV from boost fraction;
        UpdateDesiredFieldOfView();
        _rotationActual = 0.0f;
    }

    public override void FixedUpdate( bool bActiveCamera )
    {
        // Null check - probably not necessary to keep
            if ( _pParent == null ) 
                return ;

        if ( _pCameraManager == null )
            return ;

            if ( _target == null )           
                _pTarget = _pParent.transform;

        // Stores the cameras and player values

        _currentlyActive = _pCameraManager.CurrentCameraType == _thisCameraType;    
        _parentPosWorld  = _pParent.transform.position;
        

        // Desired values are refreshed even while inactive, so they are current the moment this
        // camera becomes live.
        UpdateDesiredFieldOfView();
        UpdateDesiredTargetPosLocal();
        UpdateDesiredCamPosYLocal();
        UpdateDesiredCamPosZLocal   ();
        UpdateDesiredRotation();
        UpdateLean();

        // If our camera isn't active, we want to inherit the actual movement values of the currently active camera
        if ( !_currentlyActive )
            //                                          fov            rot             lean        camposActual    targetposActual
            _pCameraManager.GetCurrentCameraData( out _fovActual, out _rotationActual, out _leanActual, out _camPosActualLocal, out _targetPosActualLocal );
            
    }

    private void UpdateDesiredFieldOfView()
    {
        _fovDesired  = _minFov + _pFovRange * _pParent._pSpeedFraction;
        _fovDesired += _fovBumpOnBoost * _pParent._pBoostFraction;
    }

    private void UpdateDesiredTargetPosLocal()
    {
        _targetPosDesiredLocal = _pParent.transform.InverseTransformPoint( _target.position );
    }

    private void UpdateDesiredCamPosYLocal()
    {
        // Keep the camera at the same distance from the parent as initalised
        _camPosDesiredLocal.y = _camPosBaseLocal.y;
        // Move above the player when boosting
        _camPosDesiredLocal.y = _followDistY.x + ( _followDistY.y - _followDistY.x ) * ( _pParent._pBoostFraction );
    }

    private void UpdateDesiredCamPosZLocal()
    {
        // Keep the camera at the same angle as initalised
        _camPosDesiredLocal.z = _camPosBaseLocal.z;
        // Scale the distance from the player based on _followDistZ min-max as the speed fraction increases.
        if ( _pParent._pSpeedFraction >= _cSpeedFractionStartRange )
        {
            float range = 1f - _cSpeedFractionStartRange ;
            float currentSpeedFraction = ( _pParent._pSpeedFraction - _cSpeedFractionStartRange ) / range;
            _camPosDesiredLocal.z = _followDistZ.x + ( _followDistZ.y - _followDistZ.x ) * currentSpeedFraction;
        }
    }

    private void UpdateDesiredRotation()
    {
        // The camera's X positions shouldn't ever change. Its position will always stay at the base pos X.
        _camPosDesiredLocal.x = _camPosBaseLocal.x;

        // Calculate the cameras direction from the base camera position
        _dirFromParentToBaseCamPos = _pParent.transform.TransformPoint( _camPosBaseLocal ) - _parentPosWorld;
        _dirFromParentToBaseCamPos.y = 0.0f;

        // Camera will rotate, clamped by _maxRotation, by the scaled angle between the previous and current base camera directions.
        float angle     = Vector3.Angle(_dirFromParentToBaseCamPosPrev, _dirFromParentToBaseCamPos) * _rotationMultiplier;
        float magnitude = ( _dirFromParentToBaseCamPos - _dirFromParentToBaseCamPosPrev ).magnitude;
       
        if ( magnitude != 0.0f )
        {
            // Sign the angle by which side of the previous right vector the direction turned to.
            bool cross = ( Vector3.Dot(_rightVectorPrev, _dirFromParentToBaseCamPos) ) >= 0.0f;
            if ( !cross )
                angle *= -1;
        }

        // Accumulate rotation over time
        _rotationActual = Mathf.Clamp( _rotationActual + angle, -_maxRotation, _maxRotation );		
        
        //For next frame
        _dirFromParentToBaseCamPosPrev = _dirFromParentToBaseCamPos;
        _rightVectorPrev               = _pParent.transform.right;
    }

    private void UpdateLean()
    {
        // Lean into banked turns 
        if ( _pParent == null || _pParent._model == null )
            return ;

        _leanDesired  = _pParent._model.localEulerAngles.z;

        // Remaps 0..360 to a signed bank before scaling, so 350 becomes -10, then -10 times the
        // multiplier.
        if ( _leanDesired > 180.0f )
            _leanDesired -= 360.0f;
        _leanDesired *= _leanAngleMultiplier;
    }

    public override void LateUpdate(	ref Vector3 cameraPosition,	ref Vector3 targetPosition,	ref Vector3 cameraRotationLocal,out float fieldOfView	)
    {
        // Return the default min FOV if the player doesn't exist
        fieldOfView = _minFov;

        // Null check 
        if ( _pParent == null )
            return ;

        if ( _target == null )
            _pTarget = _pParent.transform;

        float deltaTime = Time.deltaTime;


        // Lerp the actuals towards desired values
        _fovActual         = Mathf.Lerp( _fovActual, _fovDesired, _fovInterpSpeed * deltaTime );      
        // A single rate, _targetPosInterpSpeeds.x, bounds the whole step along the straight line,
        // and the step never overshoots.
        _targetPosActualLocal  = Vector3.MoveTowards( _targetPosActualLocal, _targetPosDesiredLocal, _targetPosInterpSpeeds.x * deltaTime );
        // Decays the accumulated yaw toward zero at _camPosInterpSpeeds.x degrees per second.
        _rotationActual    = Mathf.MoveTowards( _rotationActual, 0, _camPosInterpSpeeds.x * deltaTime );

        // X is pinned to the base value and never eased.
        _camPosActualLocal.x = _camPosBaseLocal.x;
        _camPosActualLocal.y = Mathf.MoveTowards( _camPosActualLocal.y, _camPosDesiredLocal.y, _camPosInterpSpeeds.y * deltaTime );
        _camPosActualLocal.z = Mathf.MoveTowards( _camPosActualLocal.z, _camPosDesiredLocal.z, _camPosInterpSpeeds.z * deltaTime );
        _leanActual        = Mathf.Lerp( _leanActual, _leanDesired, _leanInterpSpeed * deltaTime );

        // Copy first, then yaw the copy, so the offset swings without moving the parent.
        CopyTransform( _pParent.transform, _dummyObject.transform );
        _dummyObject.transform.Rotate(Vector3.up, _rotationActual );

        // Returning values to the Camera script
        cameraPosition      = _dummyObject.transform.TransformPoint( _camPosActualLocal );    
        fieldOfView         = _fovActual;
        // The target uses the unrotated parent, so only the camera position swings.
        targetPosition      = _pParent.transform.TransformPoint(_targetPosActualLocal);
        cameraRotationLocal.Set(0, 0, _leanActual);
    }

    private void CopyTransform( Transform sourceTf, Transform destinationTf )
    {
        destinationTf.position   = sourceTf.position;
        destinationTf.rotation   = sourceTf.rotation;
        destinationTf.localScale = sourceTf.localScale;
    }

    public override void GetCurrentData(out float fov, out float rotation, out float lean, out Vector3 posCamLocal, out Vector3 posTargetLocal)
    {
        fov = _fovActual;
        rotation = _rotationActual;
        lean = _leanActual;        
        posTargetLocal = _targetPosActualLocal;
        posCamLocal = _camPosActualLocal;
    }

    /// <summary>
    /// Snaps every actual value to its desired value; rotation goes to zero.
    /// </summary>
    public override void ForceCamPosToDesiredValues()
    {
       
        _camPosActualLocal = _camPosDesiredLocal;
        _targetPosActualLocal = _targetPosDesiredLocal;
        _rotationActual = 0.0f;
        _leanActual = _leanDesired;
        _fovActual = _fovDesired;
    }

    /// <summary>
    /// Cyan marks the base pose, green the desired values and yellow the actual values. This also
    /// repositions the scratch object.
    /// </summary>
    public override void OnDrawGizmos()
    {
        // DM Toggleable
        if ( _splineCamDebugRendering == false )
            return;
 
        // Null Check
        if ( _pParent == null )
            return ;

        // Debug vars
        float rad = 0.05f;

        // Render our base pos
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere ( _target.position, rad );
        Gizmos.DrawSphere ( _pParent.transform.TransformPoint(_camPosBaseLocal), rad);
        Gizmos.DrawLine   ( _target.position, _pParent.transform.TransformPoint(_camPosBaseLocal) );

        // Copy Transform details from our parent transform, and use its values to use calculated variables
        CopyTransform( _pParent.transform, _dummyObject.transform );
        _dummyObject.transform.Rotate(Vector3.up, _rotationActual );
	    
        // Render Desired values
        Gizmos.color = Color.green;
        Gizmos.DrawSphere ( _pParent.transform.TransformPoint(_targetPosDesiredLocal), rad);
        Gizmos.DrawSphere ( _dummyObject.transform.TransformPoint( _camPosDesiredLocal ), rad );
        Gizmos.DrawLine   ( _pParent.transform.TransformPoint(_targetPosDesiredLocal), _dummyObject.transform.TransformPoint( _camPosDesiredLocal ) );

        // Render Actual Values
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere ( _pParent.transform.TransformPoint(_targetPosActualLocal), rad);
        Gizmos.DrawSphere ( _dummyObject.transform.TransformPoint(_camPosActualLocal), rad );
        Gizmos.DrawLine   ( _pParent.transform.TransformPoint(_targetPosActualLocal), _dummyObject.transform.TransformPoint(_camPosActualLocal) );
    }
}
