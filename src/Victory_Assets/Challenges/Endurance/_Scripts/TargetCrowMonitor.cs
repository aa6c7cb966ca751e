/*
 * Awards chi once and animates a hinged piece and a target when a Player-layer collider enters
 * this trigger. Start registers the possible chi with the ChallengeManager on _parent and stores
 * each animated object's forward direction in this object's local space. StartReaction sets the
 * rotation flags. Update then swings each object around its pivot every frame until its forward
 * direction has turned _maxRotation degrees away from the stored direction.
 */
using UnityEngine;
public class TargetCrowMonitor : MonoBehaviour {
	/// <summary>
	/// This is in degrees per second, and its negative sign sets the turning direction. The target
	/// turns at 1.5 times this rate.
	/// </summary>
	private const float _cDefaultAngluarVel = -360.0f;
	private const float _cDefaultSinkSpeed = 5.0f;
	
	[SerializeField] private Transform _rotationPoint;
	[SerializeField] private GameObject _rotationPiece;
	[SerializeField] private Transform _targetRotationPoint;
	[SerializeField] private GameObject _rotationTarget;
	[SerializeField] private GameObject _parent;
	
	private bool _hasAwarded;
	private bool _rotatePiece;
	private bool _rotateTarget;
	private Vector3 _initialPieceFrwrdLocal;
	private Vector3 _initialTargetFrwrdLocal;
	
	private ChallengeManager _manager;
	
	#region private vars
	[SerializeField] private float _numChis = 1.5f;
	[SerializeField] private float _maxRotation = 160.0f;
	[SerializeField] private float _maxSinkDist = 6.0f;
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
		
		_hasAwarded = false;
		_rotatePiece = false;
		_rotateTarget = false;
		
		_initialPieceFrwrdLocal = new Vector3();
		if(_rotationPiece != null) {
			// The direction is held in this object's local space so that the angle check in Update
			// is unaffected if the whole object is moved or rotated.
			_initialPieceFrwrdLocal = this.transform.InverseTransformDirection(_rotationPiece.transform.forward);
		}
		
		_initialTargetFrwrdLocal = new Vector3();
		if(_rotationTarget != null) {
			_initialTargetFrwrdLocal = this.transform.InverseTransformDirection(_rotationTarget.transform.forward);
		}
	}
	
	void Update () {
		if(_rotatePiece) {
			if(_rotationPiece == null || _rotationPoint == null) {
				_rotatePiece = false;
			} else {
				// Vector3.Angle returns 0 to 180 degrees, so _maxRotation must be at most 180 for
				// the swing to end. At 360 degrees per second, the default of 160 is reached in
				// about 0.44 seconds.
				float pieceAngle = Vector3.Angle(_initialPieceFrwrdLocal, this.transform.InverseTransformDirection(_rotationPiece.transform.forward));
				if(pieceAngle >= _maxRotation) {
					_rotatePiece = false;
				} else {
					_rotationPiece.transform.RotateAround(_rotationPoint.position, 
						this.transform.right, 
						_cDefaultAngluarVel*Time.deltaTime);
				}
			}
		}
		
		if(_rotateTarget) {
			if(_rotationTarget == null || _targetRotationPoint == null) {
				_rotateTarget = false;
			} else {
				float targetAngle = Vector3.Angle(_initialTargetFrwrdLocal, this.transform.InverseTransformDirection(_rotationTarget.transform.forward));
				if(targetAngle >= _maxRotation) {
					_rotateTarget = false;
				} else {
					// At 1.5 times the rate, which is 540 degrees per second, the target reaches
					// 160 degrees in about 0.3 seconds.
					_rotationTarget.transform.RotateAround(_targetRotationPoint.position, 
						_targetRotationPoint.right, 
						_cDefaultAngluarVel*Time.deltaTime*1.5f);
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if(_hasAwarded)
			return;
		
		if(other.gameObject.layer != LayerMask.NameToLayer("Player"))
			return;
		
		StartReaction (other.gameObject);
		
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlayOneShot3DSound("Chi_Flap_01", other.transform.position, true);
	}
	
	private void StartReaction(GameObject hitter) {
		if(hitter==null)
			return;
		
		if(_manager != null && !_hasAwarded) {
			_manager.RegisterChiAwarded(_numChis);
			_hasAwarded = true;
		}
		
		if(_rotationPoint != null && _rotationPiece != null) {
			_rotatePiece = true;
		}
		
		if(_targetRotationPoint != null && _rotationTarget != null) {
			_rotateTarget = true;
		}
	}
	
	void OnReset () {
		_hasAwarded = false;
		_rotatePiece = false;
	}
	
	void OnMoveToLocation () {
		
	}
}
