/*
 * A camera mode that computes no motion of its own. In LateUpdate it reports back the manager
 * camera's current position, a point one unit along its forward direction and its field of view.
 * With no manager, it falls back to the parent's cached position and the target. These values are
 * cached, with rotation and lean fixed at zero, and GetCurrentData returns them.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationCamera : BaseCamera
{
	[SerializeField]
	private bool _splineCamDebugRendering;

	private bool _currentlyActive;

	private float _fovActual;

	private float _rotationActual;

	private float _leanActual;

	private Vector3 _parentPosWorld;

	private Vector3 _targetPosActualLocal;

	private Vector3 _camPosActualLocal;

	public AnimationCamera()
		: base(eCameraType.ANIMATION)
	{
	}

	public override void Start()
	{
		if (!(_pParent == null))
		{
			// Defaults the target to the vehicle's own transform when none is assigned;
			// FixedUpdate repeats this, covering a parent assigned after Start.
			if (_target == null)
			{
				_pTarget = _pParent.transform;
			}
		}
	}

	public override void FixedUpdate(bool bActiveCamera)
	{
		if (!(_pParent == null) && !(_pCameraManager == null))
		{
			if (_target == null)
			{
				_pTarget = _pParent.transform;
			}
			_currentlyActive = _pCameraManager.CurrentCameraType == _thisCameraType;
			// This is the only place _parentPosWorld is refreshed. The no-manager branch therefore
			// uses the position from the last FixedUpdate that had both a parent and a manager, or
			// zero if there was none.
			_parentPosWorld = _pParent.transform.position;
		}
	}

	public override void LateUpdate(ref Vector3 cameraPosition, ref Vector3 targetPosition, ref Vector3 cameraRotationLocal, out float fieldOfView)
	{
		if (_pCameraManager == null)
		{
			cameraPosition = _parentPosWorld;
			targetPosition = _pTarget.position;
			cameraRotationLocal = Vector3.zero;
			fieldOfView = _minFov;
		}
		else
		{
			cameraPosition = _pCameraManager.camera.transform.position;
			targetPosition = cameraPosition + _pCameraManager.camera.transform.forward;
			cameraRotationLocal = Vector3.zero;
			fieldOfView = _pCameraManager.camera.fieldOfView;
		}
		_fovActual = fieldOfView;
		_rotationActual = 0f;
		_leanActual = 0f;
		// Both points are stored in the parent's local space. For example, with the parent at the
		// origin and unrotated, a camera at (0, 2, -5) stays (0, 2, -5).
		_targetPosActualLocal = _pParent.transform.InverseTransformPoint(targetPosition);
		_camPosActualLocal = _pParent.transform.InverseTransformPoint(cameraPosition);
	}

	private void CopyTransform(Transform sourceTf, Transform destinationTf)
	{
		destinationTf.position = sourceTf.position;
		destinationTf.rotation = sourceTf.rotation;
		destinationTf.localScale = sourceTf.localScale;
	}

	public override void ForceCamPosToDesiredValues()
	{
	}

	public override void GetCurrentData(out float fov, out float rotation, out float lean, out Vector3 posCamLocal, out Vector3 posTargetLocal)
	{
		fov = _fovActual;
		rotation = _rotationActual;
		lean = _leanActual;
		posTargetLocal = _targetPosActualLocal;
		posCamLocal = _camPosActualLocal;
	}

	public override void OnDrawGizmos()
	{
		if (_splineCamDebugRendering && !(_pParent == null))
		{
		}
	}
}
