/*
 * Camera mode that places the view above its target, along the target's own up axis, at an
 * adjustable height and a fixed 60 degree field of view. VehicleCamera calls FixedUpdate on it
 * every physics step with a flag saying whether it is current, and calls LateUpdate only while it
 * is current.
 */
using UnityEngine;
using System;

[Serializable]
public class TopCamera : BaseCamera
{
    // Camera Behaviour.
    [SerializeField]
    private bool _topCamDebugRendering;
    private bool  _currentlyActive;
    /// <summary>
    /// Distance above the target; no limits are applied, so it can reach zero or below.
    /// </summary>
    private float _height = 3.0f;

    public TopCamera()
           : base(eCameraType.TOP)
    {
    }

    public override void Start()
    {
        if(_pParent == null)
            return;

        _pTarget = _pParent.transform;
        
        _minFov = 60.0f;
        _maxFov = 60.0f;
    }

    public override void FixedUpdate(bool bActiveCamera)
    {
        // Setup camera settings regardless.
        if (_pParent == null)
            return;

        if (_target == null)
            _pTarget = _pParent.transform;
        
        // Setup camera settings based on state changes.
        if (_pCameraManager != null)
        {
            _currentlyActive = _pCameraManager.CurrentCameraType == _thisCameraType;
        }
        else
        {
            UnityEngine.Debug.LogWarning("TopCamera::FixedUpdate - we have no camera manager set (VehicleCamera), this needs to be done.");
            _currentlyActive = false;
        }
        // Setup frame by frame.
        if (_currentlyActive)
        {
            if (Input.GetKey("t"))
                _height += 0.05f;
            else if (Input.GetKey("g"))
                _height -= 0.05f;
        }
    }

    public override void  LateUpdate(ref Vector3 cameraPosition, ref Vector3 targetPosition, ref Vector3 cameraRotationLocal, out float fieldOfView)
    {
        fieldOfView = _minFov;
        
        if (_pParent == null)
            return;

        if (_target == null)
            _pTarget = _pParent.transform;

        targetPosition = _pTarget.position;
        // For a target at (0, 1, 0) with up (0, 1, 0) and height 3, the camera sits at (0, 4, 0).
        // Rotation is left untouched, so VehicleCamera's LookAt points it down at the target.
        cameraPosition = targetPosition + (_pTarget.up * _height);
    }

    public override void GetCurrentData(out float fov, out float rotation, out float lean, out Vector3 posCamLocal, out Vector3 posTargetLocal)
    {
        // Currently the board top camera does not produce any lean or rotation so hard code these values to zero.
        fov      = _minFov;
        rotation = 0.0f;
        lean     = 0.0f;
        posTargetLocal = Vector3.zero;
        // Without a parent or target, these defaults describe a camera height units straight above
        // the origin.
        posCamLocal = posTargetLocal;
        posCamLocal.y += _height;

        if (_pParent != null && _pTarget != null)
        {
            posCamLocal = _pParent.transform.InverseTransformPoint(_pTarget.position + (_pTarget.up * _height));
            posTargetLocal = _pParent.transform.InverseTransformPoint(_pTarget.position);
        }
    }

    /// <summary>
    /// Position is recomputed in full every LateUpdate with no smoothing, so there is nothing to
    /// snap.
    /// </summary>
    public override void ForceCamPosToDesiredValues()
    {
        return;
    }

    public override void OnDrawGizmos()
    {
        if (_topCamDebugRendering == false)
            return;

        if(!_currentlyActive)
            return;

        if (_pParent == null)
            return;

        const float radius = 0.05f;
        Gizmos.color = Color.cyan;

        Gizmos.DrawSphere(_pTarget.position, radius);
        Gizmos.DrawSphere(_pTarget.position + (_pTarget.up * _height), radius);
        Gizmos.DrawLine(_pTarget.position, _pTarget.position + (_pTarget.up * _height));
    }

}
