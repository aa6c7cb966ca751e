using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class RacingLineNode
{	
	public RacingLineNode() {}
	
	/// <summary>
	/// Copies only the public values. prevPos stays zero, so the copy snaps to the floor on its
	/// first CheckPositionChanged unless it sits at the origin.
	/// </summary>
	public RacingLineNode(RacingLineNode other)
	{
		var pos = other.position;
		var rot = other.rotation;
		position = new Vector3(pos.x, pos.y, pos.z);
		rotation = new Quaternion(rot.x, rot.y, rot.z, rot.w);
		leftBorderDistance = other.leftBorderDistance;
		rightBorderDistance = other.rightBorderDistance;
		leftWallDistance = other.leftWallDistance;
		rightWallDistance = other.rightWallDistance;
		banking = other.banking;
		maxSpeed = other.maxSpeed;
	}
	
	private Vector3 prevPos;
	
	/// <summary>
	/// The position.
	/// </summary>
	public Vector3 position = Vector3.zero;
	
	/// <summary>
	/// The left border distance.
	/// </summary>
	public float leftBorderDistance = 10.0f;
	
	/// <summary>
	/// The right border distance.
	/// </summary>
	public float rightBorderDistance = 10.0f;
	
	/// <summary>
	/// The left wall distance.
	/// </summary>
	public float leftWallDistance = 15.0f;
	
	/// <summary>
	/// The right wall distance.
	/// </summary>
	public float rightWallDistance = 15.0f;
	
	/// <summary>
	/// The banking.
	/// </summary>
	public float banking;
	
	/// <summary>
	/// The maximum speed.
	/// </summary>
	public float maxSpeed = 120;
	
	/// <summary>
	/// The rotation.
	/// </summary>
	public Quaternion rotation = Quaternion.identity;
	
	/// <summary>
	/// Gets the left border position.
	/// </summary>
	/// <value>
	/// The left border position.
	/// </value>
	public Vector3 GetLeftBorderPosition()
	{
		// Border and wall points lie along the node's rotated local x axis, at the stored
		// distance.
		return position + rotation*Vector3.left * leftBorderDistance;
	}
	
	/// <summary>
	/// Gets the right border position.
	/// </summary>
	/// <value>
	/// The right border position.
	/// </value>
	public Vector3 GetRightBorderPosition()
	{
		return position + rotation*Vector3.right * rightBorderDistance;
	}
	
	/// <summary>
	/// Gets the left wall position.
	/// </summary>
	/// <value>
	/// The left wall position.
	/// </value>
	public Vector3 GetLeftWallPosition()
	{
		return position + rotation*Vector3.left * leftWallDistance;
	}
	
	/// <summary>
	/// Gets the right wall position.
	/// </summary>
	/// <value>
	/// The right wall position.
	/// </value>
	public Vector3 GetRightWallPosition()
	{
		return position + rotation*Vector3.right * rightWallDistance;
	}
	
	/// <summary>
	/// Snaps the track to wall.
	/// </summary>
	/// <param name='percentage'>
	/// Percentage.
	/// </param>
	public void SnapTrackToWall(float percentage)
	{
		// percentage scales the wall distance. For example, 0.8 with a 15-unit wall puts the
		// border at 12.
		rightBorderDistance = rightWallDistance * percentage;
		leftBorderDistance = leftWallDistance * percentage;
	}
	
	/// <summary>
	/// Snaps the wall to track.
	/// </summary>
	/// <param name='percentage'>
	/// Percentage.
	/// </param>
	public void SnapWallToTrack(float percentage)
	{
		// For example, 1.5 with a 10-unit border puts the wall at 15.
		rightWallDistance = rightBorderDistance * percentage;
		leftWallDistance = leftBorderDistance * percentage;
	}
	
	/// <summary>
	/// Snaps to floor.
	/// </summary>
	public void SnapToFloor()
	{
		RaycastHit hitInfo;
		// Casts down from 100 units above across 200 units, so floor up to 100 units below is
		// found. Only the Floor layer counts.
		if (Physics.Raycast(position+Vector3.up*100, Vector3.down, out hitInfo, 200, 1<<LayerMask.NameToLayer("Floor")))
		{
			// Keeps the node half a unit above the hit surface.
			position = hitInfo.point + Vector3.up*0.5f;
		}
	}
	
	/// <summary>
	/// Gets the centered node.
	/// </summary>
	/// <returns>
	/// The centered node.
	/// </returns>
	public RacingLineNode GetCenteredNode()
	{
		return GetDisplacedNode(0.5f);
	}
	
	/// <summary>
	/// Gets the displaced node.
	/// </summary>
	/// <returns>
	/// The displaced node.
	/// </returns>
	/// <param name='leftRightPercentage'>
	/// The bigger this number the more shifted to the left it is.
	/// </param>
	public RacingLineNode GetDisplacedNode(float leftRightPercentage)
	{
		RacingLineNode displacedNode = new RacingLineNode(this);
		Vector3 leftBorderPoint = displacedNode.GetLeftBorderPosition();
		Vector3 rightBorderPoint = displacedNode.GetRightBorderPosition();
		
		// 0 gives the right border point and 1 the left. Values outside that range are clamped.
		float p = Mathf.Clamp01(leftRightPercentage);
		displacedNode.position = p * leftBorderPoint + (1 - p) * rightBorderPoint;
		
		// newWidth is how far the node moved toward the left border. Shifting the distances keeps
		// the border and wall points in place. With 10/10 borders and p 0.75, the node moves 5
		// left and the borders become 5/15.
		float newWidth = displacedNode.leftBorderDistance - (leftBorderPoint - displacedNode.position).magnitude;
		displacedNode.leftBorderDistance -= newWidth;
		displacedNode.leftWallDistance -= newWidth;
		displacedNode.rightBorderDistance += newWidth;
		displacedNode.rightWallDistance += newWidth;
		
		return displacedNode;
	}
	
	/// <summary>
	/// Centers the nodes.
	/// </summary>
	/// <param name='nodes'>
	/// Nodes.
	/// </param>
	public static void CenterNodes(List<RacingLineNode> nodes)
	{
		if(nodes != null)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				// Replaces entries with new node objects, so references held elsewhere keep the
				// old values.
				nodes[i] = nodes[i].GetCenteredNode();
			}
		}
	}
	
	/// <summary>
	/// Snaps the track to wall.
	/// </summary>
	/// <param name='nodes'>
	/// Nodes.
	/// </param>
	/// <param name='percentage'>
	/// Percentage.
	/// </param>
	public static void SnapTrackToWall(List<RacingLineNode> nodes, float percentage)
	{
		if(nodes != null)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				nodes[i].SnapTrackToWall(percentage);
			}
		}
	}
	
	/// <summary>
	/// Snaps the wall to track.
	/// </summary>
	/// <param name='nodes'>
	/// Nodes.
	/// </param>
	/// <param name='percentage'>
	/// Percentage.
	/// </param>
	public static void SnapWallToTrack(List<RacingLineNode> nodes, float percentage)
	{
		if(nodes != null)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				nodes[i].SnapWallToTrack(percentage);
			}
		}
	}
	
	/// <summary>
	/// Calculates the node rotations.
	/// </summary>
	/// <param name='nodes'>
	/// Nodes.
	/// </param>
	/// <param name='closedPath'>
	/// If set to <c>true</c> closed path.
	/// </param>
	public static void CalculateNodeRotations(List<RacingLineNode> nodes, bool closedPath)
	{
		if(nodes != null)
		{
			var vectorSpline = Vector3Spline.instance;
			var angularInterpolation = AngularInterpolation.instance;
			
			List<Vector3> positions = new List<Vector3>();
			List<float> bankings = new List<float>();
			foreach (RacingLineNode node in nodes)
			{
				positions.Add(node.position);
				bankings.Add(node.banking);
			}
			Vector3[] racingLinePositionControlPoints = vectorSpline.GenerateControlPoints(positions.ToArray(), closedPath);
			float[] racingLineBankControlPoints = angularInterpolation.GenerateControlPoints(bankings.ToArray(), closedPath);
			
			int numNodes = nodes.Count;
			for (int i = 0; i < numNodes; i++)
			{
				// Nodes get evenly spaced spline parameters. For example, 4 nodes get 0, 0.25, 0.5
				// and 0.75.
				float percentage = ((float)i/(float)numNodes);
				nodes[i].rotation = vectorSpline.InterpolateRotation(
					racingLinePositionControlPoints, 
					racingLineBankControlPoints, 
					closedPath, 
					percentage);
			}
		}
	}

	/// <summary>
	/// Checks the position changed.
	/// </summary>
	public void CheckPositionChanged()
	{
		// Snaps only when the position changed since the last check, avoiding a raycast on every
		// call.
		if(position != prevPos)
		{
			SnapToFloor();
			prevPos = position;
		}
	}
}
