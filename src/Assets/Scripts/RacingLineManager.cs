using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RacingLineManager
{
	/// <summary>
	/// Spacing, in world units, between the precomputed nodes of each line. Smaller values create
	/// more nodes.
	/// </summary>
	public float marginOfError = 0.5f;
	
	protected class RacingLineInformation
	{
		public BaseRacingLine racingLine;
		public List<RacingLineNode> nodes;
		public KDTree nodeTree;
		public float trackLength;
		public float step;
		
		public RacingLineInformation(BaseRacingLine racingLine, float marginOfError)
		{
			this.racingLine = racingLine;
			
			trackLength = Vector3Spline.instance.GetDistance(racingLine.racingLinePositionControlPoints, racingLine.isClosedPath, 0.0f, 1.0f);
			// Converts the spacing to a fraction of the line. For example, 0.5 on a 1000-unit
			// track gives 0.0005, about 2000 nodes.
			step = marginOfError/trackLength;
			nodes = new List<RacingLineNode>();
			// Sampling stops short of 1.0.
			for (float percentage = 0.0f; percentage < 1.0f; percentage += step)
			{
				nodes.Add(racingLine.GetNode(percentage));
			}
			
			List<Vector3> positions = new List<Vector3>();
			foreach (RacingLineNode node in nodes)
			{
				positions.Add(node.position);
			}
			nodeTree = KDTree.MakeFromPoints(positions.ToArray());
		}
	}

	/// <summary>
	/// racingLines and racingLineInformation are kept parallel, with the same order and count. Add
	/// and Remove update both.
	/// </summary>
	List<BaseRacingLine> racingLines = new List<BaseRacingLine>();
	List<RacingLineInformation> racingLineInformation = new List<RacingLineInformation>();

	const float maxDistToConsiderLine = 22.5f;
	
	/// <summary>
	/// Sentinel for "no line close enough". It is not negative, so ValidateRacingLineIndex clamps
	/// it to the last line.
	/// </summary>
	public static int invalidLineIndex = 9999;
	
	public void FindAllRacingLinesInScene()
	{
		racingLineInformation = new List<RacingLineManager.RacingLineInformation>();
		racingLines = new List<BaseRacingLine>();
		// Previous entries are discarded first. Only GameObjects with a RacingLine component are
		// added.
		object[] objArray = Object.FindSceneObjectsOfType(typeof(GameObject));
		foreach(GameObject go in objArray)
		{
			RacingLine racingLine = go.transform.GetComponent<RacingLine>();
			if(racingLine)
				AddRacingLine(racingLine);
		}
	}
	
	/// <summary>
	/// Adds the racing line.
	/// </summary>
	/// <param name='racingLine'>
	/// Racing line.
	/// </param>
	public void AddRacingLine(BaseRacingLine racingLine)
	{
		// Duplicates are ignored. Building the information samples the whole line, so the cost
		// grows with track length.
		if(!racingLines.Contains(racingLine))
		{
			racingLines.Add(racingLine);
			racingLineInformation.Add(new RacingLineInformation(racingLine, marginOfError));
		}
	}
	
	/// <summary>
	/// Removes the racing line.
	/// </summary>
	/// <param name='racingLine'>
	/// Racing line.
	/// </param>
	public void RemoveRacingLine(BaseRacingLine racingLine)
	{
		if(racingLines.Contains(racingLine))
		{
			racingLines.Remove(racingLine);
			
			// Matches are collected first, because removing from a list while enumerating it
			// throws.
			List<RacingLineInformation> tmp = new List<RacingLineInformation>(racingLineInformation.Count);
			foreach(RacingLineInformation rli in racingLineInformation)
			{
				if(rli.racingLine == racingLine)
				{
					tmp.Add(rli);
				}
			}
			
			foreach(RacingLineInformation rli in tmp)
			{
				if(rli.racingLine == racingLine)
				{
					racingLineInformation.Remove(rli);
				}
			}
		}
	}
	
	/// <summary>
	/// Gets the closest line.
	/// </summary>
	/// <returns>
	/// The closest line.
	/// </returns>
	/// <param name='pos'>
	/// Position.
	/// </param>
	public int GetClosestRacingLineIndex(Vector3 pos)
	{
		int index = invalidLineIndex;
		float distance = float.PositiveInfinity;
		for(int i = 0; i < racingLines.Count; i++)
		{
			// Measures distance to either end of the line, not to the nearest point along it.
			// Lines beyond maxDistToConsiderLine are skipped.
			float d = Mathf.Min(Vector3.Distance(pos, racingLines[i].GetNode(0.0f).position), Vector3.Distance(pos, racingLines[i].GetNode(1.0f).position));
			if(d <= maxDistToConsiderLine && d < distance)
			{
				index = i;
				distance = d;
			}
		}
		return index;
	}
	
	/// <summary>
	/// Gets the closest line start.
	/// </summary>
	/// <returns>
	/// The closest line start.
	/// </returns>
	/// <param name='pos'>
	/// Position.
	/// </param>
	public int GetClosestRacingLineStartIndex(Vector3 pos) 
	{
		int index = invalidLineIndex;
		float distance = float.PositiveInfinity;
		// Work in 2D
		Vector3 point = pos;
		point.y = 0;
		for(int i = 0; i < racingLines.Count; i++)
		{
			if(racingLines[i] == null)
				continue;
			
			// Only the first node counts as the start of a line.
			if(racingLines[i].nodes[0] == null)
				continue;
			
			Vector3 nodePosition = racingLines[i].nodes[0].position;
			nodePosition.y = 0;
			
			float d = Vector3.Distance(point, nodePosition);
			if(d < distance)
			{
				index = i;
				distance = d;
			}
		}
		// The nearest start is chosen first. It is then rejected, returning the sentinel, if it
		// lies beyond the limit.
		return distance <= maxDistToConsiderLine ? index : invalidLineIndex;
	}
	
	private RaycastHit _hitInfoDummy;
	/// <summary>
	/// Gets the closest line start with raycast.
	/// </summary>
	/// <returns>
	/// The closest line start with raycast.
	/// </returns>
	/// <param name='pos'>
	/// Position.
	/// </param>
	/// <param name='tag'>
	/// Tag.
	/// </param>
	public int GetClosestRacingLineStartIndexWithRayCast(Vector3 pos, string tag) 
	{
		int index = invalidLineIndex;
		float distance = float.PositiveInfinity;
		// Work in 2D
		Vector3 point = pos;
		point.y = 0;
		// Lifts the ray origin one unit. The horizontal comparison still uses point, whose height
		// stays zeroed.
		pos.y += 1;
		bool isRaycastHit = true;
		for(int i = 0; i < racingLines.Count; i++)
		{
			if(racingLines[i] == null)
				continue;
			
			if(racingLines[i].nodes[0] == null)
				continue;
			
			Vector3 nodePosition = racingLines[i].nodes[0].position;
			nodePosition.y = 0;
			
			float d = Vector3.Distance(point, nodePosition);
			if(d > maxDistToConsiderLine)
			{
				continue;
			}
			
			if(d < distance)
			{
				isRaycastHit = true; //To reset raycast hit same as d is smaller than starting point
				Vector3 forward = racingLines[i].nodes[0].position - pos;
				float forwardMag = forward.magnitude;
				forward.Normalize();
				// A hit on a collider with the given tag blocks this line, so a closer start
				// behind such an object is not chosen.
				if(Physics.Raycast(pos, forward, out this._hitInfoDummy, forwardMag))
				{
					if(this._hitInfoDummy.collider.gameObject.CompareTag(tag))
					{
						isRaycastHit = false;
					}
				}
				if(isRaycastHit)
				{
					index = i;
					distance = d;
				}
			}
		}
		return distance <= maxDistToConsiderLine ? index : invalidLineIndex;
	}
	
	/// <summary>
	/// Gets the racing line information.
	/// </summary>
	/// <returns>
	/// The racing line information.
	/// </returns>
	/// <param name='index'>
	/// Index.
	/// </param>
	protected RacingLineInformation GetRacingLineInformation(int index)
	{
		// Out-of-range indices, invalidLineIndex included, are clamped rather than rejected. The
		// result is -1 only when no lines exist.
		index = ValidateRacingLineIndex(index);
		if (index < 0) return null;
		return racingLineInformation[index];
	}
	
	/// <summary>
	/// Gets the racing line.
	/// </summary>
	/// <returns>
	/// The racing line.
	/// </returns>
	/// <param name='index'>
	/// Index.
	/// </param>
	public BaseRacingLine GetRacingLine(int index)
	{
		var rli = GetRacingLineInformation(index);
		if (rli == null) return null;
		return rli.racingLine;
	}
	
	/// <summary>
	/// Gets the nodes.
	/// </summary>
	/// <returns>
	/// The nodes.
	/// </returns>
	/// <param name='index'>
	/// Index.
	/// </param>
	public List<RacingLineNode> GetNodes(int index)
	{
		var rli = GetRacingLineInformation(index);
		if (rli == null) return null;
		return rli.nodes;
	}
	
	/// <summary>
	/// Gets the node tree.
	/// </summary>
	/// <returns>
	/// The node tree.
	/// </returns>
	/// <param name='index'>
	/// Index.
	/// </param>
	public KDTree GetNodeTree(int index)
	{
		var rli = GetRacingLineInformation(index);
		if (rli == null) return null;
		return rli.nodeTree;
	}
	
	/// <summary>
	/// Gets the length of the track.
	/// </summary>
	/// <returns>
	/// The track length.
	/// </returns>
	/// <param name='index'>
	/// Index.
	/// </param>
	public float GetTrackLength(int index)
	{
		var rli = GetRacingLineInformation(index);
		if (rli == null) return 0.0f;
		return rli.trackLength;
	}
	
	public float GetStep(int index)
	{
		var rli = GetRacingLineInformation(index);
		if (rli == null) return 0.0f;
		return rli.step;
	}
	
	/// <summary>
	/// Validates the index of the racing line.
	/// </summary>
	/// <returns>
	/// The racing line index.
	/// </returns>
	/// <param name='index'>
	/// Index.
	/// </param>
	public int ValidateRacingLineIndex(int index)
	{
		int validatedIndex = -1;
		if (racingLineInformation != null && racingLineInformation.Count > 0)
		{
			validatedIndex = Mathf.Clamp(index, 0, racingLineInformation.Count - 1);
		}
		return validatedIndex;
	}
	
	/// <summary>
	/// Gets the index of the racing line.
	/// </summary>
	/// <returns>
	/// The racing line index.
	/// </returns>
	/// <param name='racingLine_'>
	/// Racing line_.
	/// </param>
	public int GetRacingLineIndex(BaseRacingLine racingLine_)
	{
		// Linear search that returns -1 when the line is absent, not invalidLineIndex.
		int index = 0;
		foreach(BaseRacingLine racingLine in racingLines)
		{
			if(racingLine == racingLine_)
				return index;
			index++;
		}
		
		return -1;
	}
	
	
	/// <summary>
	/// Gets the sector.
	/// </summary>
	/// <returns>
	/// The sector.
	/// </returns>
	/// <param name='lineIndex'>
	/// Line index.
	/// </param>
	/// <param name='percent'>
	/// Percent.
	/// </param>
	public TrackSector GetSector(int lineIndex, float percent)
	{
		// lineIndex goes through the same clamping as GetRacingLine.
		return GetRacingLine(lineIndex).sectors[GetRacingLine(lineIndex).GetSectorIndex(percent)];
	}
}
