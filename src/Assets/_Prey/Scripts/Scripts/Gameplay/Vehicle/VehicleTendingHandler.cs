using UnityEngine;

/// <summary>
/// Keeps the vehicle "tending" to the racing line: each physics step it finds where the vehicle is along the
/// current racing line (the nearest sampled node, as RouteFollower does), the point ahead it should drive for,
/// whether it is still within the track's borders, and the last pose on the line that was valid for a respawn.
/// The racing lines tell it of themselves through RacingLineCreated / RacingLineDestroyed.
/// </summary>
public class VehicleTendingHandler : MonoBehaviour
{
	#region constants
	private const float 							_cMinLookAhead 			= 0.0001f;	// the smallest look ahead, as a fraction of the track
	private const float 							_cDefaultLookAhead 		= 0.01f;	// a sector's look ahead when the line has none here ( past the end of an open line )
	#endregion

	#region inspector
	[ SerializeField ] private float 				_anticipation 			= 0.0f;		// scales the look ahead by ( 1 + anticipation ), as the AI's driver traits do
	[ SerializeField ] private float 				_tendingStrength 		= 1.0f;		// scales the sector's influence weights
	[ SerializeField ] private float 				_borderTolerance 		= 0.0f;		// metres beyond the track border that still count as on the line
	[ SerializeField ] private bool 				_tendingDebugRendering 	= false;
	#endregion

	#region internal members
	private RacingLineManager 						_racingLines 			= new RacingLineManager();
	private BaseRacingLine 							_currentRacingLine;

	private bool 									_isAccurate;
	private float 									_tendingWeight;
	private Vector3 								_tendingVector;
	private Vector3 								_currentSplinePositionActual;
	private Vector3 								_currentSplinePositionLookAhead;
	private Vector3 								_currentSplineDirection;
	private Vector3 								_lastValidLinePos;
	private Quaternion 								_lastValidLineDir 		= Quaternion.identity;
	private bool 									_hasValidLinePos;
	#endregion

	#region properties
	public bool 									_pIsAccurate						{ get { return _isAccurate; } }						// the vehicle is within the track borders of a racing line
	public Vector3 									_pCurrentSplinePositionActual		{ get { return _currentSplinePositionActual; } }		// the point of the line nearest the vehicle
	public Vector3 									_pCurrentSplinePositionLookAhead	{ get { return _currentSplinePositionLookAhead; } }	// the point of the line the vehicle drives for
	public Vector3 									_pCurrentSplineDirection			{ get { return _currentSplineDirection; } }			// the line's direction at the nearest point, flat and unit length
	public Vector3 									_pLastValidLinePos					{ get { return _hasValidLinePos ? _lastValidLinePos : transform.position; } }
	public Quaternion 								_pLastValidLineDir					{ get { return _hasValidLinePos ? _lastValidLineDir : transform.rotation; } }
	#endregion

	#region racing lines
	/// \brief a racing line has started, tend to it if we have none yet
	public void RacingLineCreated( BaseRacingLine racingLine )
	{
		if( racingLine == null )
		{
			return;
		}

		_racingLines.AddRacingLine( racingLine );
		if( _currentRacingLine == null )
		{
			_currentRacingLine = racingLine;
		}
	}

	/// \brief a racing line has gone ( it is told on disable and on destroy, so twice is fine ), move to the nearest one left
	public void RacingLineDestroyed( BaseRacingLine racingLine )
	{
		if( racingLine == null )
		{
			return;
		}

		_racingLines.RemoveRacingLine( racingLine );
		if( _currentRacingLine == racingLine )
		{
			_currentRacingLine = null;
			_SelectNearestRacingLine();
		}

		if( _currentRacingLine == null )
		{
			_isAccurate = false;
			_tendingWeight = 0.0f;
		}
	}

	/// \brief a trigger has chosen the racing line to tend to from here
	void SwitchRacingLine( BaseRacingLine racingLine )
	{
		RacingLineCreated( racingLine );
		_currentRacingLine = racingLine;
	}

	private void _SelectNearestRacingLine()
	{
		int index = _racingLines.GetClosestRacingLineIndex( transform.position );
		if( index == RacingLineManager.invalidLineIndex )
		{
			index = 0;
		}
		_currentRacingLine = _racingLines.GetRacingLine( index );
	}
	#endregion

	#region tending
	/// \brief gives the direction the line wants the vehicle to go ( toward the look ahead point ) and how strongly, 0 when not on the line
	public float GetTendingVectorAndWeight( ref Vector3 tendingVector )
	{
		if( !_isAccurate || _tendingWeight <= 0.0f )
		{
			return 0.0f;
		}

		tendingVector = _tendingVector;
		return _tendingWeight;
	}

	private void FixedUpdate()
	{
		UpdateTending();
	}

	/// \brief finds the vehicle on the current racing line: the nearest node, the look ahead, the side and the track border
	private void UpdateTending()
	{
		int lineIndex = _racingLines.GetRacingLineIndex( _currentRacingLine );
		KDTree nodeTree = lineIndex < 0 ? null : _racingLines.GetNodeTree( lineIndex );
		if( nodeTree == null )
		{
			_isAccurate = false;
			_tendingWeight = 0.0f;
			return;
		}

		Vector3 position = transform.position;

		// where we are along the line ( a fraction of it ), the nodes lie one step apart
		int nodeIndex = nodeTree.FindNearest( position );
		float nodeDistance = nodeIndex * _racingLines.GetStep( lineIndex );
		RacingLineNode currentNode = _racingLines.GetNodes( lineIndex )[ nodeIndex ];

		// how far ahead to look, from the sectors between here and there
		float lookAheadDistance = _GetLookAhead( nodeDistance );
		TrackSector sector = _currentRacingLine.GetTrackInformation( nodeDistance, nodeDistance + lookAheadDistance );
		if( sector != null )
		{
			lookAheadDistance = Mathf.Max( _cMinLookAhead, 0.5f * sector.lookAheadDistance * ( 1.0f + _anticipation ) );
		}
		RacingLineNode destinationNode = _currentRacingLine.GetNode( nodeDistance + lookAheadDistance );

		// the line, flat
		Vector3 lineForward = currentNode.rotation * Vector3.forward;
		lineForward.y = 0.0f;
		if( lineForward.sqrMagnitude < Vector3.kEpsilonNormalSqrt )
		{
			lineForward = transform.forward;
			lineForward.y = 0.0f;
		}
		lineForward.Normalize();

		_currentSplinePositionActual = currentNode.position;
		_currentSplinePositionLookAhead = destinationNode.position;
		_currentSplineDirection = lineForward;

		// which side of the line we are, and how far: right is positive
		Vector3 offset = position - currentNode.position;
		offset.y = 0.0f;
		Vector3 lineRight = Vector3.Cross( Vector3.up, lineForward );
		float lateral = Vector3.Dot( offset, lineRight );
		float borderDistance = Mathf.Max( 0.0f, lateral >= 0.0f ? currentNode.rightBorderDistance : currentNode.leftBorderDistance );

		_isAccurate = Mathf.Abs( lateral ) <= borderDistance + _borderTolerance;
		if( !_isAccurate )
		{
			_tendingWeight = 0.0f;
			return;
		}

		// the pull back to the line grows as we leave it, by the sector's weight for our side
		float influence = 0.5f;
		int sectorIndex = _currentRacingLine.GetSectorIndex( nodeDistance );
		if( sectorIndex >= 0 )
		{
			TrackSector currentSector = _currentRacingLine.sectors[ sectorIndex ];
			influence = lateral >= 0.0f ? currentSector.influenceWeightRight : currentSector.influenceWeightLeft;
		}
		float sideFraction = borderDistance > 0.0f ? Mathf.Clamp01( Mathf.Abs( lateral ) / borderDistance ) : 1.0f;
		_tendingWeight = Mathf.Clamp01( influence * _tendingStrength * sideFraction );

		_tendingVector = _currentSplinePositionLookAhead - position;
		_tendingVector.y = 0.0f;
		if( _tendingVector.sqrMagnitude < Vector3.kEpsilonNormalSqrt )
		{
			_tendingVector = lineForward;
		}
		_tendingVector.Normalize();

		// remember this spot, the vehicle is put back here when it is stuck or falls off
		_lastValidLinePos = currentNode.position;
		_lastValidLineDir = Quaternion.LookRotation( lineForward, Vector3.up );
		_hasValidLinePos = true;

		if( _tendingDebugRendering )
		{
			Debug.DrawLine( position, _currentSplinePositionActual, Color.white, 0 );
			Debug.DrawLine( position, _currentSplinePositionLookAhead, Color.yellow, 0 );
		}
	}

	// the first look ahead, from the sector we are in
	private float _GetLookAhead( float nodeDistance )
	{
		TrackSector sector = _currentRacingLine.GetTrackInformation( nodeDistance );
		float sectorLookAhead = sector != null ? sector.lookAheadDistance : _cDefaultLookAhead;
		return Mathf.Max( _cMinLookAhead, 0.5f * sectorLookAhead * ( 1.0f + _anticipation ) );
	}
	#endregion
}
