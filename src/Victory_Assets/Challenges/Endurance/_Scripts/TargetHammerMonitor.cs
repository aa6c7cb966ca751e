/*
 * Swings a hammer piece and awards chi once when a Player-layer collider enters this trigger.
 * Start registers the possible chi with the ChallengeManager on _parent. StartRotate gives the
 * award and sets _rotate, and Update then turns the piece 360 degrees per second around
 * _rotationPoint about its own right axis. There is no stopping angle, so it turns until OnReset
 * clears the flag.
 */
using UnityEngine;
public class TargetHammerMonitor : MonoBehaviour {
	private const float _cDefaultAngluarVel = 360.0f;
	
	public Transform _rotationPoint;
	public GameObject _rotationPiece;
	public GameObject _parent;
	
	private bool _hasAwarded;
	private bool _rotate;
	private ChallengeManager _manager;
	#region public vars
	public float _numChis = 2.0f;
	#endregion
	// Use this for initialization
	public void Awake() {
	}
	void Start () {
		if(_parent == null)
			return;
		
		_manager = _parent.GetComponent<ChallengeManager>();
		
		if(_manager == null)
			return;
		
		_manager.RegisterPossibleChi(_numChis);
		
		_rotate = false;
	}
	void Update () {
		if(_rotate) {
			if(_rotationPiece == null) {
				_rotate = false;
			} else {
				_rotationPiece.transform.RotateAround(_rotationPoint.position, 
					_rotationPiece.transform.right, 
					_cDefaultAngluarVel*Time.deltaTime);
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if(_hasAwarded)
			return;
		
		if(other.gameObject.layer != LayerMask.NameToLayer("Player"))
			return;
		
		StartRotate (other.gameObject);
		
		if(SoundManager.Instance!=null) 
			SoundManager.Instance.PlayOneShot3DSound("Chi_Swing_01", transform.position, true);
	}
	
	private void StartRotate(GameObject hitter) {
		if(hitter==null)
			return;
		
		// The award is given before the pivot and piece are checked, so the chi still counts when
		// those references are missing.
		if(_manager != null && !_hasAwarded) {
			_manager.RegisterChiAwarded(_numChis);
			_hasAwarded = true;
		}
		
		if(_rotationPoint==null)
			return;
		
		if(_rotationPiece==null)
			return;
		
		_rotate = true;
	}
	
	void OnReset () {
		_hasAwarded = false;
		_rotate = false;
	}
	
	void OnMoveToLocation () {
		
	}
}
