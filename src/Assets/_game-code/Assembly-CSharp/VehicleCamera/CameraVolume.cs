/*
 * A trigger zone that switches the vehicle's camera to a set mode while a Player-layer collider is
 * inside. On exit it restores the earlier mode, and it sets GlobalInGameData._inChallengeZone to
 * match. Start finds the VehicleCamera under VehicleEngine.Instance; if that is missing, the
 * triggers never act.
 */
using System;
using UnityEngine;

public class CameraVolume : MonoBehaviour
{
	public BaseCamera.eCameraType _typeToChangeTo = BaseCamera.eCameraType.INVALID;

	private bool _hasChanged;

	private VehicleCamera _vehicleCamera;

	private BaseCamera.eCameraType _previousType;

	private void Start()
	{
		VehicleEngine instance = VehicleEngine.Instance;
		if (!(instance == null))
		{
			_vehicleCamera = instance.gameObject.GetComponentInChildren<VehicleCamera>();
			_hasChanged = false;
			// A volume without a real type is destroyed, since it has nothing to switch to.
			if (_typeToChangeTo == BaseCamera.eCameraType.INVALID)
			{
				Debug.LogWarning("CameraVolume::Start - there is no valid camera type set, destroying volume");
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// Entry is ignored while _hasChanged is set. The saved type is therefore the one from
		// before this volume switched, and the first Player exit restores it.
		if (!_hasChanged && !(_vehicleCamera == null) && !(other.gameObject.layer != LayerMask.NameToLayer("Player")) && _typeToChangeTo != BaseCamera.eCameraType.INVALID)
		{
			_previousType = _vehicleCamera.CurrentCameraType;
			_vehicleCamera.SwitchCamera(_typeToChangeTo, false);
			GlobalInGameData._inChallengeZone = true;
			_hasChanged = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (_hasChanged == true && !(_vehicleCamera == null) && !(other.gameObject.layer != LayerMask.NameToLayer("Player")))
		{
			_vehicleCamera.SwitchCamera(_previousType, false);
			GlobalInGameData._inChallengeZone = false;
			_previousType = BaseCamera.eCameraType.INVALID;
			_hasChanged = false;
		}
	}
}
