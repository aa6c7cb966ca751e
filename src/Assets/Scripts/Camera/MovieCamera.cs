/*
 * Places a follow camera behind the target's root rigidbody motion instead of a fixed offset from
 * the parent. FixedUpdate, only when active, smooths the horizontal velocity direction. LateUpdate
 * places the camera that direction's distance behind the target at a fixed height, stepping toward
 * that spot by at most 0.1 per axis each call. It records the result in the parent's local space
 * so GetCurrentData can pass it to another camera.
 */
using System;
using UnityEngine;

[Serializable]
public class MovieCamera : BaseCamera
{
	public float height = 4.5f;	
				
	public float positionDamping = 3.0f;	
						
	public float velocityDamping = 3.0f;
	
	public float MinDistance = 10;
	public float MaxDistance = 13;
	/// <summary>
	/// Smoothed horizontal direction carried between FixedUpdate calls; each call lerps from it.
	/// </summary>
	Vector3 m_v3PrevVelocity = Vector3.zero;
	public LayerMask ignoreLayers = -1;

	public float CameraZoomSpeed = 30.0f;
	Vector3 m_v3CurrentVelocity = Vector3.zero;

	/// <summary>
	/// Start sets this to the complement of ignoreLayers.
	/// </summary>
	LayerMask m_oRaycastLayers = -1;
	// ************************** //
    // Runtime variables

    private float _currentFov;
    
    // Camera Position offset
    private float _currentRotation;
    private float _currentLean;
    private Vector3 _currentCamPosLocal;    // This is the one we use to translate the camera in
    private Vector3 _currentTargetPosLocal;

    // ************************** //
    // CONSTRUCTOR
    public MovieCamera() : base( eCameraType.INVALID )
    {
        _currentFov = _minFov;
        // Rotation and lean are never changed after this, so GetCurrentData always reports them as
        // zero.
        _currentRotation = 0f;
        _currentLean = 0f;
        _currentCamPosLocal = Vector3.zero ;
        _currentTargetPosLocal = Vector3.zero ;
    }

    public override void Start()
    {
		m_oRaycastLayers = ~ignoreLayers;
    }

	/// <summary>
	/// When the body is nearly still, this returns false and FixedUpdate keeps the previous
	/// direction instead of lerping toward a near-zero velocity.
	/// </summary>
	bool NotZero(Vector3 v3ToTest)
	{
		return Mathf.Abs(v3ToTest.x) > 0.001 || Mathf.Abs(v3ToTest.y) > 0.001 || Mathf.Abs(v3ToTest.z) > 0.001;
	}


	public override void FixedUpdate( bool bActiveCamera )
	{
		if(bActiveCamera)
		{
			if(NotZero(_target.transform.root.rigidbody.velocity))
			{
				m_v3CurrentVelocity = Vector3.Lerp(m_v3PrevVelocity, _target.transform.root.rigidbody.velocity, velocityDamping * Time.deltaTime);
				float fAngle = MathHelper.GetAngle(_target.transform.root.rigidbody.velocity, _target.transform.right, _target.transform.up);
				// A negative angle makes the lerp aim at the reversed velocity instead.
				if(fAngle < 0)
				{
					m_v3CurrentVelocity = Vector3.Lerp(m_v3PrevVelocity, _target.transform.root.rigidbody.velocity * -1.0f, velocityDamping * Time.deltaTime);
				}
			}
			// Dropping y keeps the direction horizontal, so only height sets the camera's
			// elevation.
			m_v3CurrentVelocity.y = 0;
			m_v3PrevVelocity = m_v3CurrentVelocity;
		}

	}

	/// <summary>
	/// Example: from x=0 toward x=1 gives 0.1; from x=0.95 it snaps to 1.
	/// </summary>
	Vector3 SmoothStepCamera(Vector3 v3From, Vector3 v3To)
	{
		Vector3 v3Return = v3From;
		Vector3 v3Distance = v3To - v3From;
		if(Mathf.Abs(v3Distance.x) <= 0.1f)
		   v3Return.x = v3To.x;
		else
			v3Return.x += 0.1f * Mathf.Sign(v3Distance.x);
		if(Mathf.Abs(v3Distance.y) <= 0.1f)
			v3Return.y = v3To.y;
		else
			v3Return.y += 0.1f * Mathf.Sign(v3Distance.y);

		if(Mathf.Abs(v3Distance.z) <= 0.1f)
			v3Return.z = v3To.z;
		else
			v3Return.z += 0.1f * Mathf.Sign(v3Distance.z);
		
		return v3Return;
	}


    
	public override void LateUpdate(	ref Vector3 cameraPosition,	
		ref Vector3 targetPosition,	
		ref Vector3 cameraRotationLocal,	
		out float fieldOfView	)
	{
		float fSpeedShit = 0;

		// Example: speed 15 gives 0.5, so FOV 63.5 and, with defaults, distance 11.5.
		fSpeedShit = Mathf.Clamp01(_target.transform.root.rigidbody.velocity.magnitude / 30.0f);
		_currentFov = Mathf.Lerp(55, 72, fSpeedShit);

		float distance = Mathf.Lerp(MinDistance, MaxDistance, fSpeedShit);
		// A zero vector stays zero, leaving the camera directly above the target.
		m_v3CurrentVelocity = m_v3CurrentVelocity.normalized;

		Vector3 newPosition = _target.transform.position - m_v3CurrentVelocity * distance;
		newPosition.y = _target.transform.position.y + height;

		//Smooth out the values to scale nicely into the true position
		cameraPosition = SmoothStepCamera(cameraPosition, newPosition); 

		targetPosition = _target.transform.position;

		fieldOfView = _currentFov;

		_currentCamPosLocal = _pParent.transform.InverseTransformPoint(cameraPosition);
        _currentTargetPosLocal = _pParent.transform.InverseTransformPoint(targetPosition);
	}

    

    public override void GetCurrentData( out float fov, out float rotation, out float lean, out Vector3 posCamLocal, out Vector3 posTargetLocal )
    {
        fov = _currentFov;
        rotation = _currentRotation;
        lean = _currentLean;        
        posTargetLocal = _currentTargetPosLocal;
        posCamLocal = _currentCamPosLocal;
    }

    public override void ForceCamPosToDesiredValues()
    {
    }

    public override void OnDrawGizmos()
    {
    }
}
