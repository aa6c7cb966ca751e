/*
 * Extends the checkpoint gate with a second, parallel row of points _ripDistance units ahead,
 * drawn in the editor. Crossings send CrossedRipPoint in place of CrossedCheckpoint, and the
 * detection itself is inherited unchanged.
 */
using UnityEngine;

public class RipPoint : CheckPoint
{
	public float _ripDistance = 20.5f;

	public float _countDownLength = 3f;

	protected Vector3[] _finalLinePoints = new Vector3[0];

	private float _prevRipDistance;

	/// <summary>
	/// After the base build, each far point is placed ahead of its near point and dropped onto
	/// ground. Both points then take the higher of their two heights; for example, near y 1.2 and
	/// far y 2.0 both become 2.0.
	/// </summary>
	protected override void FindNewLinePoints()
	{
		base.FindNewLinePoints();
		int num = _linePoints.Length;
		_finalLinePoints = new Vector3[num];
		Vector3 forward = base.transform.forward;
		for (int i = 0; i < num; i++)
		{
			_finalLinePoints[i] = _linePoints[i] + forward * _ripDistance;
			RaycastHit hitInfo;
			if (Physics.Raycast(_finalLinePoints[i] + Vector3.up * 999f, Vector3.down, out hitInfo, 9999f) && (!hitInfo.collider.renderer || hitInfo.collider.renderer.enabled))
			{
				_finalLinePoints[i] = hitInfo.point + Vector3.up * _distAboveGround;
			}
			_linePoints[i].y = (_finalLinePoints[i].y = Mathf.Max(_linePoints[i].y, _finalLinePoints[i].y));
		}
	}

	internal override void SendCrossMessage(Transform whoCrossed, ECheckpointCrossDirection whichDireciton)
	{
		if (whoCrossed != null)
		{
			whoCrossed.SendMessage("CrossedRipPoint", new CheckpointCrossInfo(this, whichDireciton), SendMessageOptions.DontRequireReceiver);
		}
	}

	protected override void OnDrawGizmos()
	{
		if (!_pShouldDrawLines)
		{
			return;
		}
		// _prevRipDistance starts at 0, so a nonzero rip distance rebuilds on the first pass, and
		// the base call may rebuild again for other changes.
		if (_prevRipDistance != _ripDistance)
		{
			_prevRipDistance = _ripDistance;
			FindNewLinePoints();
		}
		base.OnDrawGizmos();
		if (_linePoints != null && _linePoints.Length > 0)
		{
			int num = _linePoints.Length;
			if (num != _finalLinePoints.Length)
			{
				Debug.LogError("RipPoint::OnDrawGizmos - data mismatch between the number of line and final line point numbers.");
				return;
			}
			// Draws the far row, plus a connector from each far point to its near point, closing
			// the strip that the green line starts.
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(_finalLinePoints[0], _linePoints[0]);
			for (int i = 1; i < num; i++)
			{
				Gizmos.DrawLine(_finalLinePoints[i], _finalLinePoints[i - 1]);
				Gizmos.DrawLine(_finalLinePoints[i], _linePoints[i]);
			}
		}
	}
}
