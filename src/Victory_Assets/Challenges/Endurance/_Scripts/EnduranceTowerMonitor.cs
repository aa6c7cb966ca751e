/*
 * Knocks a tower apart and awards chi once when the player's vehicle enters its trigger. Start
 * registers the possible chi with the ChallengeManager on _parent. A Player-layer collider whose
 * name contains the player name calls Explode, which gives each piece a Rigidbody and BoxCollider
 * if it lacks them and pushes it with the hitter's velocity. OnReset removes those components
 * again and clears the award flag.
 */
using UnityEngine;
using System;
public class EnduranceTowerMonitor : MonoBehaviour {
	private const float _cPieceMass = 50.0f;
	private const float _cPieceDrag = 0.5f;
	public GameObject _parent;
	public GameObject[] _towerPieces;
	
	private bool _hasAwarded;
	
	private ChallengeManager _manager;
	
	#region public vars
	public float _numChis = 2.0f;
	#endregion
	// Use this for initialization
	void Start () {
		if(_parent == null)
			return;
		
		_manager = _parent.GetComponent<ChallengeManager>();
		
		if(_manager == null)
			return;
		
		_manager.RegisterPossibleChi(_numChis);
		_hasAwarded = false;
	}
	
	void OnTriggerEnter(Collider other) {
		if(_hasAwarded)
			return;
		
		if(other.gameObject == null)
			return;
		
		if(other.gameObject.layer != LayerMask.NameToLayer("Player"))
			return;
		
		if(!other.gameObject.name.Contains(GlobalDefines._cPlayerName))
			return;
		Explode(other.gameObject);
		
		if(SoundManager.Instance!=null)
			SoundManager.Instance.PlayOneShot3DSound("Chi_Tower_01", transform.position, true);
	}
	
	private void Explode(GameObject hitter) {
		if(hitter==null)
			return;
		
		if(hitter.gameObject.transform.rigidbody == null) 
			return;
		
		// The award is given before any piece is examined, so the chi counts even if no piece can
		// be moved.
		if(_manager != null && !_hasAwarded) {
			_manager.RegisterChiAwarded(_numChis);
			_hasAwarded = true;
		}
		
		if(_towerPieces.Length>0) {
			foreach(GameObject piece in _towerPieces) {
				if(piece==null)
					continue;
				
				if(piece.GetComponent<Rigidbody>() == null)
					piece.AddComponent<Rigidbody>();
				
				if(piece.GetComponent<BoxCollider>() == null)
					piece.AddComponent<BoxCollider>();
				
				if(piece.rigidbody == null)
					continue;
				
				// Mass and drag are fixed for every piece, and VelocityChange gives each piece the
				// hitter's velocity regardless of that mass.
				piece.rigidbody.mass = _cPieceMass;
				piece.rigidbody.drag = _cPieceDrag;
				piece.rigidbody.AddForce(hitter.gameObject.transform.rigidbody.velocity, ForceMode.VelocityChange);
			}
		}
	}
	
	void OnReset () {
		_hasAwarded = false;
		
		if(_towerPieces.Length>0) {
			foreach(GameObject piece in _towerPieces) {
				if(piece==null)
					continue;
				
				if(piece.rigidbody != null)
					Destroy(piece.rigidbody);
				
				if(piece.GetComponent<BoxCollider>() != null)
					Destroy(piece.GetComponent<BoxCollider>());
			}
		}
	}
	void OnMoveToLocation () {
		
	}
}
