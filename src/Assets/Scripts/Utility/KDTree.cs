using System;
using UnityEngine;

// k-d tree over a set of points (the racing line sampled every half metre); FindNearest gives the index of
// the nearest point in the array the tree was made from.
public class KDTree
{
	#region internalMembers

	private KDTree _left;
	private KDTree _right;
	private Vector3 _pivot;
	private int _pivotIndex = -1;
	private int _axis;

	#endregion

	#region build

	public static KDTree MakeFromPoints(params Vector3[] points)
	{
		if (points == null || points.Length == 0)
		{
			return new KDTree();
		}
		int[] indices = new int[points.Length];
		for (int i = 0; i < indices.Length; ++i)
		{
			indices[i] = i;
		}
		return _Build(points, indices, new float[points.Length], 0, points.Length, 0);
	}

	// Splits indices[start .. start+count) at the median along the axis of this depth.
	private static KDTree _Build(Vector3[] points, int[] indices, float[] keys, int start, int count, int depth)
	{
		if (count <= 0)
		{
			return null;
		}
		int axis = depth % 3;
		for (int i = start; i < start + count; ++i)
		{
			keys[i] = _Coordinate(points[indices[i]], axis);
		}
		Array.Sort(keys, indices, start, count);
		int median = start + count / 2;
		KDTree node = new KDTree();
		node._axis = axis;
		node._pivotIndex = indices[median];
		node._pivot = points[node._pivotIndex];
		node._left = _Build(points, indices, keys, start, median - start, depth + 1);
		node._right = _Build(points, indices, keys, median + 1, start + count - median - 1, depth + 1);
		return node;
	}

	#endregion

	#region search

	// -1 for a tree made from no points.
	public int FindNearest(Vector3 point)
	{
		int bestIndex = _pivotIndex;
		float bestSqrDistance = float.PositiveInfinity;
		if (_pivotIndex >= 0)
		{
			_Search(point, ref bestIndex, ref bestSqrDistance);
		}
		return bestIndex;
	}

	private void _Search(Vector3 point, ref int bestIndex, ref float bestSqrDistance)
	{
		float sqrDistance = (point - _pivot).sqrMagnitude;
		if (sqrDistance < bestSqrDistance)
		{
			bestSqrDistance = sqrDistance;
			bestIndex = _pivotIndex;
		}
		float offset = _Coordinate(point, _axis) - _Coordinate(_pivot, _axis);
		KDTree near = offset < 0f ? _left : _right;
		KDTree far = offset < 0f ? _right : _left;
		if (near != null)
		{
			near._Search(point, ref bestIndex, ref bestSqrDistance);
		}
		// the far side can only hold a nearer point if the splitting plane is nearer than the best so far
		if (far != null && offset * offset < bestSqrDistance)
		{
			far._Search(point, ref bestIndex, ref bestSqrDistance);
		}
	}

	private static float _Coordinate(Vector3 v, int axis)
	{
		return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
	}

	#endregion
}
