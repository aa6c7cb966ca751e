/*
 * Scenery that hides itself while the vehicle is far away and scatters its pieces when the
 * player's collision collider hits it. Awake may destroy the object at random, sizes the per-piece
 * ExplodeData array, and turns all child mesh renderers off. Update turns them back on when
 * VehicleEngine.Instance is within 75 units. On a hit, Explode plays a sound and fills ExplodeData
 * for each piece from the vehicle's move vector and speed. Update then animates the pieces every
 * frame until SelfDestroy removes the object after destroyDelay seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Collateral : MonoBehaviour {
	
	public GameObject[] explodableBits;
	
	public float destroyDelay = 1f;
	public Vector3 explodeDirection = Vector3.forward;
	public float force = 30f;
	
	private const float _cRenderDistance = 75.0f;
	public bool disableRandomly;
	
	private bool bDone = false;
	
	/// <summary>
	/// Holds the flight state of one piece. _time measured against _duration drives the height
	/// curve, and _speed is multiplied by _speedDecrease every frame.
	/// </summary>
	internal struct ExplodeData
	{
		internal bool _active;
		internal float _time;//time spent
		internal float _duration;//required
		internal float _speed;
		internal float _yOrig;
		internal float _speedDecrease;
		internal Vector3 _linearDir;
		internal Vector3 _rotation;
	}
	
	private MeshRenderer[] _Renderers=null;
	/// <summary>
	/// This starts true so that the MassEnable(false) call in Awake is not skipped by the
	/// unchanged-state check.
	/// </summary>
	private bool _rendering = true;
	private ExplodeData[] _explodeData=null;
	private bool _exploded = false;
	void Awake()
	{	
		bool bDeadOnArrival = false;
		// Integer Random.Range excludes 100, so 75 of the 100 possible values (0 to 74) remove the
		// object, which is a 75 percent chance.
		if( disableRandomly && Random.Range(0,100)<75)
		{
			GameObject.Destroy(gameObject);
			bDeadOnArrival=true;
		}
		
		if(explodableBits != null && explodableBits.Length > 0)
			_explodeData = new ExplodeData[explodableBits.Length];
		
		if(!bDeadOnArrival) {
			_Renderers = this.gameObject.GetComponentsInChildren<MeshRenderer>();
			MassEnable(false);
		}
	}
	
	private void MassEnable(bool state) {
		
		// Because unchanged states are skipped, the renderers are only touched when the vehicle
		// crosses the distance limit.
		if(state == _rendering)
			return;
		
		_rendering = state;
		if(_Renderers==null) {	//This is here because for some reason the renderers get reset to null
			//after a while with no clear idea why.
			_Renderers = this.gameObject.GetComponentsInChildren<MeshRenderer>();
			if(_Renderers == null)
				return;
		}
		
		int iCount = _Renderers.Length;
		for(int i=0; i < iCount; ++i)
		{
			if( _Renderers[i] != null)
				_Renderers[i].enabled = state;
		}
	}
	// Update is called once per frame
	void Update () {
		if(_exploded)
			UpdateExplode();
		
		// Once the object has been hit, the distance-based showing and hiding stops, and the
		// renderers stay in whatever state they were in.
		if(bDone)
			return;
		
		if(VehicleEngine.Instance != null && VehicleEngine.Instance.transform != null)
		{
			if(Vector3.Distance(VehicleEngine.Instance.transform.position, transform.position) > _cRenderDistance) {
				MassEnable(false);
			} else {
				MassEnable(true);
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer != LayerMask.NameToLayer("Player"))
			return;
		
		if(!other.gameObject.name.Contains(GlobalDefines._cCollisionCollider))
			return;
		
		if(other.gameObject.tag == "Sweeper") {
			GameObject.Destroy(this.gameObject);
		}
		
		if(bDone)
			return;
		
		bDone = true;
		Explode();
		
		if(VehicleEngine.Instance != null)
			VehicleEngine.Instance.gameObject.SendMessage("OnCollateralCollide", this.transform.position, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.DrawLine(transform.position, transform.position+explodeDirection*5);	// debug line to test direction
	}
	
	void UpdateExplode()
	{
		for( int i = 0; i < explodableBits.Length; ++i )
		{
			_explodeData[i]._time+=Time.deltaTime;
			Vector3 vec = explodableBits[i].transform.position + _explodeData[i]._linearDir * ( _explodeData[i]._speed * Time.deltaTime);
			// Height follows a sine of elapsed time over _duration. With a duration of 2 seconds,
			// after 1 second the piece is about 2.4 units above where it started (5 times sin
			// 0.5).
			vec.y = _explodeData[i]._yOrig + 5.0f*Mathf.Sin(_explodeData[i]._time/_explodeData[i]._duration);
			explodableBits[i].transform.position = vec;
			explodableBits[i].transform.Rotate( _explodeData[i]._rotation.x, _explodeData[i]._rotation.y, _explodeData[i]._rotation.z );
			// With a _speedDecrease of 0.9, the speed falls to about 0.35 of its starting value
			// after 10 frames, so horizontal travel fades quickly.
			_explodeData[i]._speed *= _explodeData[i]._speedDecrease;
		}
	}
	
	void Explode()
	{	
		if(SoundManager.Instance != null)
		{
			// Integer Random.Range excludes 3, so the sound suffix is either 1 or 2.
			int iRand=Random.Range(1,3);
			if(base.name.Contains("Tree"))
				SoundManager.Instance.PlayOneShot3DSound("Obj_Tree_0"+iRand, transform.position);
			else if(base.name.Contains("Crate"))
				SoundManager.Instance.PlayOneShot3DSound("Obj_Crate_0"+iRand, transform.position);
			else
				SoundManager.Instance.PlayOneShot3DSound("Obj_Rocks_0"+iRand, transform.position);
		}
		
		Vector3 moveVec = Vector3.forward;//Use the forward vector as dude has not moved.
		if(VehicleEngine.Instance != null)
			moveVec = VehicleEngine.Instance._pMoveVector;
		float _maxRotation = 1;
		float _maxAngSpeed=2.5f;
		float _angSpeedRandomness=10;
		_exploded = true;
		for( int i = 0; i < explodableBits.Length; ++i )
        {
			_explodeData[i]._linearDir = moveVec;
			_explodeData[i]._rotation.Set( Random.Range( -_maxAngSpeed, _maxAngSpeed ), Random.Range( -_maxAngSpeed, _maxAngSpeed ), Random.Range( -_maxAngSpeed, _maxAngSpeed ));
			_explodeData[i]._time=0.0f;
			_explodeData[i]._speed = VehicleEngine.Instance._pCurrentSpeed + Random.RandomRange(-_angSpeedRandomness, _angSpeedRandomness);
			_explodeData[i]._duration=2.0f;
			_explodeData[i]._yOrig = explodableBits[i].transform.position.y;
			_explodeData[i]._speedDecrease = Random.RandomRange(0.5f, 0.99f);
        }
		
		StartCoroutine(SelfDestroy());
	
		
	}
	
	IEnumerator SelfDestroy () {
		yield return new WaitForSeconds(destroyDelay);
		GameObject.Destroy(this.gameObject);
	}
}
