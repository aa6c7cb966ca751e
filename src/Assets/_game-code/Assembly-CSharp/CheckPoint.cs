/*
 * Detects when tagged vehicles pass through a vertical gate plane at this object's position and
 * notifies them by message. Awake collects the targets once, Update keeps one TargetPos tracker
 * per target, and each tracker compares the target's signed distance along the gate's forward axis
 * from frame to frame. A sign change while the target is within the gate's width calls
 * SendCrossMessage. Separately, in the editor only, OnDrawGizmos rebuilds a ground-hugging line of
 * points across the gate whenever its settings or transform change, then draws it.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
	public class CheckpointCrossInfo
	{
		public CheckPoint _checkpoint;

		public ECheckpointCrossDirection _direction;

		public CheckpointCrossInfo(CheckPoint checkPoint, ECheckpointCrossDirection direction)
		{
			_checkpoint = checkPoint;
			_direction = direction;
		}
	}

	/// <summary>
	/// Tracks one target's side of the gate. _prevDist is last frame's signed forward distance:
	/// negative behind the gate, positive in front.
	/// </summary>
	private class TargetPos
	{
		public float _prevDist;

		public Transform _target;

		private CheckPoint _checkPoint;

		private bool _pIsInBounds
		{
			get
			{
				// Half-width test: a width of 10 accepts lateral offsets from -5 to 5, and the
				// absolute value makes the side axis's sign irrelevant.
				return Mathf.Abs(_pDistanceToSide) <= _checkPoint._width / 2f;
			}
		}

		private float _pDistanceInFront
		{
			get
			{
				return Vector3.Dot(_target.position - _checkPoint.transform.position, _checkPoint.transform.forward);
			}
		}

		private float _pDistanceToSide
		{
			get
			{
				return Vector3.Dot(_target.position - _checkPoint.transform.position, -_checkPoint.transform.right);
			}
		}

		public TargetPos(Transform target, CheckPoint checkPoint)
		{
			// With null input the fields stay unset, and Update returns at once, so this tracker
			// never reports.
			if (target == null || checkPoint == null)
			{
				Debug.LogWarning("CheckPoint::TargetPos - constructor - passed in null data, this tarterPos will not be accurate or cause fatal errors.");
				return;
			}
			_target = target;
			_checkPoint = checkPoint;
			_prevDist = _pDistanceInFront;
		}

		public void Update()
		{
			if (_target == null)
			{
				return;
			}
			// A crossing needs a strict sign change while in bounds; for example, prev -0.4 then
			// 0.6 sends FORWARDS. Out of bounds, only _prevDist updates, so passing beside the
			// gate and stepping in later reports nothing.
			if (_pIsInBounds)
			{
				if (_prevDist < 0f && _pDistanceInFront > 0f)
				{
					_checkPoint.SendCrossMessage(_target, ECheckpointCrossDirection.FORWARDS);
				}
				if (_prevDist > 0f && _pDistanceInFront < 0f)
				{
					_checkPoint.SendCrossMessage(_target, ECheckpointCrossDirection.BACKWARDS);
				}
			}
			_prevDist = _pDistanceInFront;
		}
	}

	public enum ECheckpointCrossDirection
	{
		FORWARDS = 0,
		BACKWARDS = 1
	}

	public int _numPoints = 100;

	public float _distAboveGround = 0.2f;

	public float _width = 10f;

	protected Vector3[] _linePoints = new Vector3[0];

	private int _prevNumPoints = 20;

	private float _prevWidth = 10f;

	private float _prevDistAboveGround;

	private Vector3 _prevPos;

	private Quaternion _prevRotation;

	private Transform[] _targets;

	private TargetPos[] _prevTargetPositions = new TargetPos[0];

	protected bool _pShouldDrawLines
	{
		get
		{
			return Application.isEditor;
		}
	}

	private void Awake()
	{
		// Only objects tagged Vehicle when Awake runs are tracked, and _targets is assigned
		// nowhere else.
		System.Collections.Generic.List<Transform> targets = new System.Collections.Generic.List<Transform>();
		GameObject[] vehicles = GameObject.FindGameObjectsWithTag("Vehicle");
		foreach (GameObject vehicle in vehicles)
		{
			targets.Add(vehicle.transform);
		}
		_targets = targets.ToArray();
	}

	private void Update()
	{
		if (_targets == null || _targets.Length == 0)
		{
			return;
		}
		// Runs on the first Update because the tracker array starts empty. Each new tracker starts
		// from the target's current distance, so a vehicle already past the gate reports no
		// crossing.
		if (_prevTargetPositions.Length != _targets.Length)
		{
			_prevTargetPositions = new TargetPos[_targets.Length];
			for (int i = 0; i < _targets.Length; i++)
			{
				_prevTargetPositions[i] = new TargetPos(_targets[i], this);
			}
		}
		foreach (TargetPos targetPos in _prevTargetPositions)
		{
			if (targetPos != null)
			{
				targetPos.Update();
			}
		}
	}

	/// <summary>
	/// Spaces _numPoints points along the gate's right axis from -width/2 to +width/2; for example,
	/// width 10 with 100 points gives a spacing of 10/99 ≈ 0.101. Each point is then dropped onto
	/// the ground. A single point uses only the left end, so the division by zero is never applied.
	/// Zero points leaves the old line and cached settings as they were.
	/// </summary>
	protected virtual void FindNewLinePoints()
	{
		if (_numPoints == 0)
		{
			return;
		}
		_linePoints = new Vector3[_numPoints];
		_prevWidth = _width;
		_prevNumPoints = _numPoints;
		_prevPos = base.transform.position;
		_prevRotation = base.transform.rotation;
		_prevDistAboveGround = _distAboveGround;
		float pointSpacing = _width / (_numPoints - 1);
		for (int i = 0; i < _numPoints; i++)
		{
			_linePoints[i] = ((i != 0) ? (_linePoints[i - 1] + base.transform.right * pointSpacing) : (base.transform.position - base.transform.right * _width / 2f));
			RaycastHit hitInfo;
			// Casts down from 999 units above the point. A collider with a disabled renderer is
			// ignored as ground, and on a miss the point keeps the gate's own height.
			if (Physics.Raycast(_linePoints[i] + Vector3.up * 999f, Vector3.down, out hitInfo, 9999f) && (!hitInfo.collider.renderer || hitInfo.collider.renderer.enabled))
			{
				_linePoints[i] = hitInfo.point + Vector3.up * _distAboveGround;
			}
		}
	}

	internal virtual void SendCrossMessage(Transform whoCrossed, ECheckpointCrossDirection whichDireciton)
	{
		if (!(whoCrossed == null))
		{
			// Every component on the crossing object receives CrossedCheckpoint with a new info
			// object; DontRequireReceiver lets objects without a handler pass silently.
			whoCrossed.SendMessage("CrossedCheckpoint", new CheckpointCrossInfo(this, whichDireciton), SendMessageOptions.DontRequireReceiver);
		}
	}

	protected virtual void OnDrawGizmos()
	{
		if (!_pShouldDrawLines)
		{
			return;
		}
		// The empty initial _linePoints and the mismatched _prevNumPoints force a build on the
		// first pass. After that, any change to settings or transform rebuilds through the virtual
		// method, so subclasses refresh their extra points too.
		bool settingsChanged = _numPoints != _prevNumPoints || _width != _prevWidth || base.transform.position != _prevPos || base.transform.rotation != _prevRotation || _distAboveGround != _prevDistAboveGround;
		if (settingsChanged || _linePoints.Length != _numPoints)
		{
			FindNewLinePoints();
		}
		Gizmos.color = Color.green;
		for (int i = 0; i < _linePoints.Length - 1; i++)
		{
			Gizmos.DrawLine(_linePoints[i], _linePoints[i + 1]);
		}
	}
}
