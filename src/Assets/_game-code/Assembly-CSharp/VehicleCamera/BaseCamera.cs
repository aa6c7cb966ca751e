/*
 * Abstract base for vehicle camera modes. It holds the mode's type, its vehicle, manager and look
 * target, and a field-of-view range. It is a plain class rather than a component, so Start,
 * FixedUpdate, LateUpdate and OnDrawGizmos run only when other code calls them. LateUpdate returns
 * the pose through ref and out parameters.
 */
using UnityEngine;

public abstract class BaseCamera
{
	public enum eCameraType
	{
		INVALID = -1,
		FIRST = 0,
		/// <summary>
		/// SPLINE shares value 0 with FIRST. NUM_CAMS equals the count of real modes, 0 to 3, so
		/// FIRST up to below NUM_CAMS spans them all.
		/// </summary>
		SPLINE = 0,
		CHALLENGE = 1,
		TOP = 2,
		ANIMATION = 3,
		NUM_CAMS = 4
	}

	protected eCameraType _thisCameraType;

	public bool AvailableInScene = true;

	private VehicleEngine _parent;

	private VehicleCamera _cameraManager;

	protected Transform _target;

	public float _minFov = 35f;

	public float _maxFov = 75f;

	/// <summary>
	/// Any code may assign the parent and manager, but only subclasses can read them back.
	/// </summary>
	public VehicleEngine _pParent
	{
		protected get
		{
			return _parent;
		}
		set
		{
			_parent = value;
		}
	}

	public VehicleCamera _pCameraManager
	{
		protected get
		{
			return _cameraManager;
		}
		set
		{
			_cameraManager = value;
		}
	}

	public Transform _pTarget
	{
		get
		{
			return _target;
		}
		set
		{
			_target = value;
		}
	}

	public float _pFovRange
	{
		// With the default values this is 75 - 35 = 40.
		get
		{
			return _maxFov - _minFov;
		}
	}

	/// <summary>
	/// Private, so every subclass must pass its type through the other constructor.
	/// </summary>
	private BaseCamera()
	{
		_thisCameraType = eCameraType.INVALID;
	}

	public BaseCamera(eCameraType thisType)
	{
		_thisCameraType = thisType;
	}

	public abstract void LateUpdate(ref Vector3 cameraPosition, ref Vector3 targetPosition, ref Vector3 cameraRotationLocal, out float fieldOfView);

	public abstract void GetCurrentData(out float fov, out float rotation, out float lean, out Vector3 posCamLocal, out Vector3 posTargetLocal);

	public abstract void Start();

	public abstract void FixedUpdate(bool bActiveCamera);

	public abstract void ForceCamPosToDesiredValues();

	public abstract void OnDrawGizmos();
}
