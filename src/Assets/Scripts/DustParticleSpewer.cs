/*
 * Spawns a copy of particlePrefab under the anchor, or under this object, and turns its particle
 * systems' emission on only while the VehicleEngine on the same object is grounded and moving.
 */
using UnityEngine;

public class DustParticleSpewer : MonoBehaviour {

	public GameObject particlePrefab;
	public Transform particleAnchor;
	
	GameObject _PS;
	/// <summary>
	/// An empty default means SetParticleEnableState loops over nothing when no prefab is set.
	/// </summary>
	ParticleSystem[] _PSList = new ParticleSystem[0];

	VehicleEngine _engine;
	
	// STATES
	bool _enabled = true;
	
	// Use this for initialization
	void Awake () {
	
		_engine = this.GetComponent<VehicleEngine>();
		
		if(particlePrefab != null)
		{
			_PS = Instantiate(particlePrefab) as GameObject;
			
			_PSList = _PS.GetComponentsInChildren<ParticleSystem>();
			
			if(particleAnchor != null)
			{
				_PS.transform.parent = particleAnchor;
			}
			else
			{
				_PS.transform.parent = this.transform;
			}
			
			_PS.transform.localPosition = Vector3.zero;
			// _enabled starts true, so this call passes the guard and actually switches emission
			// off.
			SetParticleEnableState(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		// Emission needs ground contact and a speed fraction above 0.015.
		if( _engine._pVehicleIsGrounded && _engine._pSpeedFraction > 0.015f)
		{
			SetParticleEnableState(true);
		}
		else
		{
			SetParticleEnableState(false);
		}
	}
	
	void SetParticleEnableState(bool state)
	{
		// Only writes emission when the requested state differs from the stored one.
		if(_enabled == state)
		{
			return;
		}
		

		foreach(ParticleSystem ps in _PSList)
		{
			ps.enableEmission = state;
		}

		
		_enabled = state;
	}
}
