// Catmull-Rom spline through per-node values (border and wall distances, max speeds), laid out as Vector3Spline.
public class FloatSpline
{
	#region instance

	private static FloatSpline _instance;

	public static FloatSpline instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FloatSpline();
			}
			return _instance;
		}
	}

	private FloatSpline()
	{
	}

	#endregion

	#region spline

	public float[] GenerateControlPoints(float[] path, bool closedPath)
	{
		if (path == null || path.Length == 0)
		{
			return new float[0];
		}
		int count = path.Length;
		float[] controlPoints;
		// A closed path gets count + 3 points, each index wrapped onto the path by
		// CatmullRom.ClosedPathIndex.
		if (closedPath)
		{
			controlPoints = new float[count + 3];
			for (int i = 0; i < controlPoints.Length; ++i)
			{
				controlPoints[i] = path[CatmullRom.ClosedPathIndex(i, count)];
			}
		}
		else
		{
			// An open path is extended by mirroring each end through its neighbour, so {2, 5, 9}
			// becomes {-1, 2, 5, 9, 13}. A single value is repeated three times.
			controlPoints = new float[count + 2];
			for (int i = 0; i < count; ++i)
			{
				controlPoints[i + 1] = path[i];
			}
			float second = count > 1 ? path[1] : path[0];
			float secondLast = count > 1 ? path[count - 2] : path[0];
			controlPoints[0] = 2f * path[0] - second;
			controlPoints[count + 1] = 2f * path[count - 1] - secondLast;
		}
		return controlPoints;
	}

	public float Interpolate(float[] controlPoints, bool closedPath, float t)
	{
		int segment;
		float u;
		// When no segment is found, the result is the first path value, or 0 for an array of fewer
		// than two entries, such as the empty one returned for no path.
		if (!CatmullRom.FindSegment(controlPoints.Length, closedPath, t, out segment, out u))
		{
			return controlPoints.Length > 1 ? controlPoints[1] : 0f;
		}
		return CatmullRom.Point(controlPoints[segment], controlPoints[segment + 1], controlPoints[segment + 2], controlPoints[segment + 3], u);
	}

	#endregion
}
