/*
 * Awards a fixed chi amount once, when a boulder has been knocked far enough from where it began.
 * Start looks up the ChallengeManager on _parent, records the boulder's starting local position
 * and forward direction, and registers the possible chi. FixedUpdate then compares displacement
 * and rotation against the thresholds. Player collisions push the boulder with the player's
 * velocity and enlarge its box collider, and OnReset and OnMoveToLocation restore the baseline.
 */
using UnityEngine;
public class EnduranceBoulderMonitor : MonoBehaviour {
	/// <summary>
	/// This is compared with the squared distance, so the boulder must move about 1.73 units (the
	/// square root of 3) from its start.
	/// </summary>
	private const float _cDisplacementForRewardSqrd = 3.0f;
	private const float _cRotationForReward = 15.0f;
	/// <summary>
	/// Each player hit multiplies the collider size by this, so after two hits it is about 1.32
	/// times the starting size.
	/// </summary>
	private const float _cBoxColliderSizeBump = 1.15f;
	public GameObject _parent;
	
	private bool _hasAwarded;
	private Vector3 _startPos;
	private Vector3 _startDir;
	private Vector3 _startSize;
	private BoxCollider _boxCollider;
	
	private ChallengeManager _manager;
	
	#region public vars
	public float _numChis = 0.5f;
	#endregion
	public void Awake() {
		_boxCollider = GetComponent<BoxCollider>();
	}
	// Use this for initialization
	void Start () {
		if(_parent == null)
			return;
		
		_manager = _parent.GetComponent<ChallengeManager>();
		
		if(_manager == null)
			return;
		
		_hasAwarded = false;
		_startPos = transform.localPosition;
		_startDir = transform.forward;
		if(_boxCollider != null)
			_startSize = _boxCollider.size;
		
		_manager.RegisterPossibleChi(_numChis);
	}
	void Update () {	
	}
	
	void FixedUpdate () {
		if(_hasAwarded)
			return;
		
		if(_manager == null)
			return;
		
		// Either condition is enough on its own. A 1.5 unit move gives 2.25 squared, which is
		// below 3, so after such a move the award still waits for a turn of 15 degrees or more.
		if((((transform.localPosition - _startPos).sqrMagnitude) >= _cDisplacementForRewardSqrd)
		|| (Vector3.Angle(transform.forward, _startDir) >= _cRotationForReward)) {
			_hasAwarded = true;
			_manager.RegisterChiAwarded(_numChis);
		}
	}
	
	void OnCollisionEnter (Collision collsion) {
		if(_hasAwarded)
			return;
		
		if(_manager == null)
			return;
		
		if(collsion.gameObject.layer != LayerMask.NameToLayer("Player"))
			return;
		
		transform.rigidbody.AddForce(collsion.gameObject.transform.rigidbody.velocity, ForceMode.VelocityChange);
		if(_boxCollider!=null)
			_boxCollider.size = _boxCollider.size * _cBoxColliderSizeBump;
		
		if(SoundManager.Instance!=null) 
			SoundManager.Instance.PlayOneShot3DSound("Chi_Rocks_01", transform.position, true);
	}
	
	void OnReset () {
		_hasAwarded = false;
		if(_boxCollider != null)
			_boxCollider.size = _startSize;
	}
	
	void OnMoveToLocation () {
		_startPos = transform.localPosition;
		_startDir = transform.forward;
	}
	
	void OnDrawGizmos () {
		if(_manager==null)
			return;
		
		if(!_manager._pDebugRendering)
			return;
		
		float ballRadius = 0.5f;
		float arrowLength = 3.0f;
		
		Gizmos.color = (_hasAwarded ? Color.green : Color.red);
		Gizmos.DrawSphere(_startPos, ballRadius);
		Gizmos.DrawSphere(transform.position, ballRadius);
		Gizmos.DrawLine(_startPos, transform.position);
		Gizmos.DrawLine(transform.position, transform.position + _startDir*arrowLength);
		Gizmos.DrawLine(transform.position, transform.position + transform.forward*arrowLength);
	}
}
