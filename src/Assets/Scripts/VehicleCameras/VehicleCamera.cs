/*
 * Drives the vehicle's camera through one of four camera modes held in a dictionary keyed by
 * camera type. Awake builds the dictionary, gives every mode the engine and this manager, then
 * sets Target, which runs each mode's Start. Every physics step all modes get FixedUpdate, but in
 * LateUpdate only the current mode computes pose and field of view, which are applied unless an
 * animation drives the camera. Playing an animation switches to the animation mode, and Update
 * switches back when the clip ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VehicleCamera : MonoBehaviour
{
    private Transform _target;
    public  Transform Target
    {
        get { return _target; }
        // Setting the target again only logs a warning. The new value still replaces the old one,
        // and every mode's Start runs again.
        set 
        {           
            if(_target != null)
                Debug.LogWarning("Car camera target already set");

            _target = value;
            foreach (KeyValuePair<BaseCamera.eCameraType, BaseCamera> item in _cameraDict)
            {
                item.Value._pTarget = _target;
                item.Value.Start();
            }
        }
    }
    private VehicleEngine _engine;
    public float previewCameraTime;

    /// <summary>
    /// Keys must be the eCameraType values 0 to Count-1, because FixedUpdate looks modes up by
    /// casting its loop counter.
    /// </summary>
    private IDictionary<BaseCamera.eCameraType, BaseCamera> _cameraDict;
    public TopCamera _topCamera = new TopCamera();
    public SplineCamera _splineCamera = new SplineCamera();
    public AnimationCamera _animationCamera = new AnimationCamera();
    public ChallengeCamera _challengeCamera = new ChallengeCamera();
    //Camera type
    public BaseCamera.eCameraType _currentCameraType;
    public BaseCamera.eCameraType CurrentCameraType
    {
        get { return _currentCameraType; }
    }

    //Camera look at point
    public Transform _lookAtPoint;
    public Transform CameraTarget
    {
        get { return _cameraDict[_currentCameraType]._pTarget.transform; }
    }
    
    //misc
    int _currentCamera;
    /// <summary>
    /// Camera to return to after an animation; it is recorded only when the animation starts from a
    /// non-animation camera.
    /// </summary>
    private int _prevCamera;

    bool _playingAnim;
    float _currentFov;
    string _currentAnimName;
    Vector3 _currentCamPos, _currentCamRotLocal, _currentTargetPos;

    private void SetCurrentCamera(int index, bool force = false)
    {
        SetCurrentCamera((BaseCamera.eCameraType)index, force);
    }

    private void SetCurrentCamera(BaseCamera.eCameraType eCamera, bool force = false)
    {
        if (eCamera >= 0 && eCamera < BaseCamera.eCameraType.NUM_CAMS)
        {
            _currentCameraType = eCamera;
            // Versions used for updating camera objects.
            // Clunky but Hey.
            _currentCamera = (int)eCamera;
            
            if (force)
                _cameraDict[_currentCameraType].ForceCamPosToDesiredValues();
        }
        else
            Debug.LogWarning("VehicleCamera::SetCurrentCamera - invalid camera id passed into function, camera type will not change");
    }
    #region Unity Methods

    private void Awake()
    {
        //Camera list awake only done once
        if (_cameraDict == null)
            _cameraDict = new Dictionary<BaseCamera.eCameraType, BaseCamera>();

        _cameraDict.Clear();

        // Called before the dictionary is filled. This works only because force is false, so no
        // mode is looked up yet.
        SetCurrentCamera(BaseCamera.eCameraType.FIRST);

        // Add cameras in index order of enum
        _cameraDict.Add(BaseCamera.eCameraType.TOP, _topCamera);
        _cameraDict.Add(BaseCamera.eCameraType.FIRST, _splineCamera);
        _cameraDict.Add(BaseCamera.eCameraType.CHALLENGE, _challengeCamera);
        _cameraDict.Add(BaseCamera.eCameraType.ANIMATION, _animationCamera);
        
        
        
        _engine = transform.root.GetComponent<VehicleEngine>();

        _currentFov = 0.0f;

        _currentCamPos = new Vector3();
        _currentCamRotLocal = new Vector3();
        _currentTargetPos = new Vector3();
        _playingAnim = false;
        _currentAnimName = GlobalDefines._cEmptyString;
        
        // Setup parents for all of the cameras which leaves the individual cameras setting up their internals.
        foreach(KeyValuePair<BaseCamera.eCameraType, BaseCamera> item in _cameraDict)
        {
            BaseCamera camera = item.Value;
            // Parent and manager are set before Target below, because Target calls Start, and
            // TopCamera.Start returns early without a parent.
            if (camera != null)
            {
                camera._pParent = _engine;
                camera._pCameraManager = this;
            }
        }

        //.. then set up the vehicle gameobject
        if (_lookAtPoint != null)
            Target = _lookAtPoint;
        else if (_engine != null)
        {
            Target = _engine.rigidbody.transform;
            Debug.LogWarning("VehicleCamera::Awake - there is no look at point set on the vehicle camera scriptcameras will have to look at speedor pos, not a defined position. ");
        }
        else
            Debug.LogWarning("VehicleCamera::Awake - neither a look at point or engine can be found, cameras will not have a position to look at.");
    }

    void FixedUpdate()
    {
        if (_target == null)
            return;
    
        for (int i = 0; i < _cameraDict.Count; i++)
        {
            // Every mode runs its physics step, not just the current one; the flag tells each mode
            // whether it is current.
            _cameraDict[(BaseCamera.eCameraType)i].FixedUpdate(i == _currentCamera);
        }
    }

    void LateUpdate()
    {
        if (_target == null)
            return;

        // Seeds the outputs with the camera's present position, field of view and a point one unit
        // ahead, so a mode that leaves an output alone keeps that value.
        _currentCamPos = camera.transform.position;
        _currentCamRotLocal = Vector3.zero;
        _currentTargetPos = _currentCamPos + transform.forward;
        _currentFov = camera.fieldOfView;

        _cameraDict[_currentCameraType].LateUpdate(ref _currentCamPos, ref _currentTargetPos, ref _currentCamRotLocal, out _currentFov);

        // In the animation mode the clip owns the transform, so nothing is written back.
        if (_currentCameraType != BaseCamera.eCameraType.ANIMATION)
        {
            camera.fieldOfView = _currentFov;
            camera.transform.position = _currentCamPos;
            camera.transform.LookAt(_currentTargetPos);
            // Keeps the pitch produced by LookAt but takes yaw and roll from the mode's local
            // rotation output, which TopCamera leaves at zero.
            camera.transform.localEulerAngles = new Vector3(camera.transform.localEulerAngles.x, _currentCamRotLocal.y, _currentCamRotLocal.z);
        }
    }
    
    
    private void Update()
    {
        if (_target == null)
            return;

        if (_playingAnim)
        {
            // A missing Animation component or a clip that has stopped both end the animation and
            // return to the previous camera.
            if (animation == null || !animation.IsPlaying(_currentAnimName))
                StopCameraAnimation(_currentAnimName, false);
        }
    }
    #endregion

    #region MainFunctions
    private void SwitchCamera()
    {
        // Wraps from the last mode back to 0, and recurses past modes not available in the scene.
        SetCurrentCamera(_currentCamera == (_cameraDict.Count - 1) ? 0 : _currentCamera + 1);

        if(!_cameraDict[_currentCameraType].AvailableInScene)
            SwitchCamera();
    }
    
    public void SwitchCamera(int camera, bool force = false)
    {
        // Out-of-range integers are ignored without a warning, unlike the enum overload, which
        // logs an error for an unavailable mode.
        if (camera >= 0 && camera < (int)BaseCamera.eCameraType.NUM_CAMS)
            SwitchCamera((BaseCamera.eCameraType)camera, force);
    }
    
    public void SwitchCamera(BaseCamera.eCameraType eCamera, bool force = false)
    {
        if (_cameraDict[eCamera].AvailableInScene)
            SetCurrentCamera(eCamera, force);
        else
            Debug.LogError("Error:Trying to switch to a " + eCamera + " camera that is not available in the scene");
    }
    #endregion

    #region CurrentCameraData
    public void GetCurrentCameraData( out float fov, out Vector3 camPos, out Vector3 targetPos, out Vector3 camRotLocal)
    {
        fov = _currentFov;
        camPos = _currentCamPos;
        targetPos = _currentTargetPos;
        camRotLocal = _currentCamRotLocal;
    }

    public void GetCurrentCameraData(out float fov, out float rotation, out float lean, out Vector3 posCamLocal, out Vector3 posTargetLocal)
    {
        // If the current camera type is a valid then use this to get the necessary parameter, otherwise return the parameters that are stored in here.
        if (_currentCameraType != BaseCamera.eCameraType.INVALID)
        {
            _cameraDict[_currentCameraType].GetCurrentData(out fov, out rotation, out lean, out posCamLocal, out posTargetLocal);
        }
        else
        {
            // This is bad but don't think we will have time to adjust it.
            fov = _currentFov;
            rotation = 0.0f;
            lean = 0.0f;
            posCamLocal = transform.TransformPoint(_currentCamPos);
            posTargetLocal = transform.TransformPoint(_currentTargetPos);
        }
    }
    #endregion

    #region CameraAnimation
    public bool PlayCameraAnimation(string animName)
    {
        if (animation == null)
        {
            Debug.LogWarning("VehicleCamera::PlayCameraAnimation - trying to play an animation but the camera has no animation object. Anim Name: " + animName);
            return false;
        }
        // Automatically switch to the animation camera whenever we start the animation.
        if (_currentCamera != (int)BaseCamera.eCameraType.ANIMATION)
        {
            _prevCamera = _currentCamera;
            SwitchCamera(BaseCamera.eCameraType.ANIMATION);
        }
        _playingAnim = true;
        _currentAnimName = animName;
        // PlayMode.StopAll stops any other clip on the same Animation component, and Play's result
        // goes back to the caller.
        return animation.Play(animName, PlayMode.StopAll);
    }

    public void StopCameraAnimation(string animName, bool force = false)
    {
        if (animation == null)
            return;
        
        animation.Stop(animName);
        _playingAnim = false;
        // Uses the integer overload; with no earlier PlayCameraAnimation, _prevCamera is still 0.
        SwitchCamera(_prevCamera, force);
        _currentAnimName = GlobalDefines._cEmptyString;
    }

    public void ChangeAnimationSpeed(float speedValue, bool multiplier = false)
    { 
        if (animation == null)
            return;

        if (!_playingAnim)
            return;

        if (_currentAnimName == GlobalDefines._cEmptyString)
            return;

        // With multiplier set the speed is scaled: a speed of 1 becomes 2 after (2, true) and
        // returns to 1 after (0.5, true). Otherwise the speed is replaced.
        if (multiplier)
            animation[_currentAnimName].speed *= speedValue;
        else
            animation[_currentAnimName].speed = speedValue;


    }

    #endregion

    #region DebugCamera

    /// <summary>
    /// Forwards gizmo drawing to every mode, and each mode decides whether it has anything to draw.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (_cameraDict == null)
            return;
        
        if (_cameraDict.Count <= 0)
            return;

        foreach (KeyValuePair<BaseCamera.eCameraType, BaseCamera> item in _cameraDict)
        {
            BaseCamera camera = item.Value;

            if(camera != null)
                camera.OnDrawGizmos();
        }

    }
    #endregion
}
