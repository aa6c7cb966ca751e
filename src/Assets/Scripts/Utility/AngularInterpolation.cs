using UnityEngine;

// Catmull-Rom spline through angles in degrees (node banking): neighbours are unwrapped so that the curve
// takes the short way round, and results come back in -180..180.
public class AngularInterpolation
{
	#region instance

	private static AngularInterpolation _instance;

	public static AngularInterpolation instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AngularInterpolation();
			}
			return _instance;
		}
	}

	private AngularInterpolation()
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
		float[] unwrapped = (float[])path.Clone();
		_Unwrap(unwrapped, 0);
		float[] controlPoints = FloatSpline.instance.GenerateControlPoints(unwrapped, closedPath);
		// the copies that close a path can sit whole turns away from their neighbours
		_Unwrap(controlPoints, 1);
		return controlPoints;
	}

	public float Interpolate(float[] controlPoints, bool closedPath, float t)
	{
		return _Wrap(FloatSpline.instance.Interpolate(controlPoints, closedPath, t));
	}

	#endregion

	#region internals

	// Each angle after the first is moved by whole turns to within 180 degrees of the one before it;
	// the entries before the first go the same way backwards.
	private static void _Unwrap(float[] angles, int first)
	{
		if (first >= angles.Length)
		{
			return;
		}
		angles[first] = _Wrap(angles[first]);
		for (int i = first + 1; i < angles.Length; ++i)
		{
			angles[i] = angles[i - 1] + Mathf.DeltaAngle(angles[i - 1], angles[i]);
		}
		for (int i = first - 1; i >= 0; --i)
		{
			angles[i] = angles[i + 1] + Mathf.DeltaAngle(angles[i + 1], angles[i]);
		}
	}

	private static float _Wrap(float angle)
	{
		return Mathf.Repeat(angle + 180f, 360f) - 180f;
	}

	#endregion
}
