/*
 * Represents one slalom gate and the gates that may follow it. Each instance takes a unique id
 * from a static counter in Awake. Start finds the ChallengeManagerSlalom, via the SlalomManager
 * object if none is assigned, and converts the _nextGates references to ids, which IsNextGate then
 * searches. Chi collection is forwarded to the manager, and a SlalomFinished message from that
 * same manager destroys the gate.
 */
using UnityEngine;
using System.Collections.Generic;
public class SlalomMonitor : MonoBehaviour {
	
	/// <summary>
	/// This counter is shared by every gate and only ever incremented, so ids keep rising for as
	/// long as the static field lives.
	/// </summary>
	private static int nextGlobalId;
	
	private int _globalId=-1;
	
	public GameObject _parent;
	public ChallengeManagerSlalom _manager;
	
	#region public vars
	/// <summary>
	/// The number chi.
	/// </summary>
	public float _numChis = 1.0f;
	public List<SlalomMonitor> _nextGates = new List<SlalomMonitor>();
	#endregion
	
	private List<int> _nextGateIds = new List<int>();
	private static readonly string parentName = "SlalomManager";
	#region public accessors
	public int _pGlobalId {
		get {
			return _globalId;
		}
	}
	#endregion
	
	public void Awake() {
		if(_globalId<0) {
			_globalId = nextGlobalId++;
		}
	}
	
	// Use this for initialization
	void Start () {
		if(_manager == null) {
			GameObject parentObject = GameObject.Find(SlalomMonitor.parentName);
			if(parentObject==null)
				return;
			_manager = parentObject.GetComponent<ChallengeManagerSlalom>();
		}
		
		if(_manager == null)
			return;
		
		// This runs in Start because every gate's id is assigned in Awake, which Unity calls on
		// all scene objects before any Start.
		ConvertNextGatesToIds();
	}
	
	void Update () {
	}
	
	void FixedUpdate () {
	}
	
	public bool IsNextGate (int gateId) {
		foreach(int id in _nextGateIds) {
			if(id == gateId)
				return true;
		}
		
		return false;
	}
	
	void OnCollectedChi() {
		if(_manager == null)
			return;
		
		_manager.OnCollectedChi(this);
	}
	
	void SlalomFinished(ChallengeManagerSlalom manager) {
		if(_manager == null)
			return;
		
		if(_manager != manager)
			return;
		
		GameObject.Destroy(this.gameObject);
	}
	
	private void ConvertNextGatesToIds() {
		_nextGateIds.Clear();
		foreach(SlalomMonitor monitor in _nextGates) {
			if(monitor==null)
				continue;
			_nextGateIds.Add(monitor._pGlobalId);
		}
	}
	
	void OnDrawGizmos () {
		if(!Application.isEditor)
			return;
		
		if(Application.isPlaying) {
			if(_manager == null)
				return;
			
			if(!_manager._pDebugRendering)
				return;
		}
		
		
		float ballRadius = 0.5f;
		float height = 2.0f;
		
		Vector3 vec;
		Vector3 raisedPos = transform.position;
		raisedPos.y += height;
		
		Gizmos.color = Color.gray;
		Gizmos.DrawSphere(raisedPos, ballRadius);
		
		if(_nextGates.Count>0) {
			foreach(SlalomMonitor monitor in _nextGates) {
				if(monitor == null)
					continue;
				vec = monitor.transform.position;
				vec.y += height;
				Gizmos.DrawLine(raisedPos, vec);
			}
		}
	}
}
