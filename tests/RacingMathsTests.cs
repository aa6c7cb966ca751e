/*
 * Checks the racing maths through their public calls alone. Vector3Spline and AngularInterpolation
 * each turn points into control points with GenerateControlPoints, which are then sampled by
 * Interpolate or GetDistance at a parameter t. MathHelper's angle and circle functions are checked
 * against vectors built by hand. KDTree.MakeFromPoints is checked against a brute-force search.
 * Every test builds its own data, so only the read-only _path array is shared between them.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The maths the racing line and the AI rest on: splines, angles, circles and the nearest-node search.
	public class RacingMathsTests
	{
		#region Helpers

		/// <summary>
		/// Five points that rise and dip in y, so the splines are checked off the flat; both the
		/// open and closed cases use them.
		/// </summary>
		private static readonly Vector3[] _path =
		{
			new Vector3(0f, 0f, 0f),
			new Vector3(20f, 1f, 5f),
			new Vector3(35f, 0f, 30f),
			new Vector3(10f, -2f, 45f),
			new Vector3(-15f, 0f, 20f),
		};

		private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
		{
			// Compares by distance rather than per component, so the tolerance bounds the whole
			// error; the message carries both vectors for a failing run.
			Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
		}

		#endregion

		#region Splines

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SplinePassesThroughItsPoints(bool closedPath)
		{
			Vector3[] controlPoints = Vector3Spline.instance.GenerateControlPoints(_path, closedPath);
			// A closed path has one more interval, from the last point back to the first, so point
			// i sits at t = i / intervals: with five points the last one is at t = 4/4 = 1 when
			// open and at t = 4/5 = 0.8 when closed.
			int intervals = closedPath ? _path.Length : _path.Length - 1;
			for (int i = 0; i < _path.Length; ++i)
			{
				AssertNear(_path[i], Vector3Spline.instance.Interpolate(controlPoints, closedPath, (float)i / intervals));
			}
		}

		[Theory]
		[InlineData(0.0f)]
		[InlineData(0.13f)]
		[InlineData(0.5f)]
		[InlineData(0.97f)]
		public void ClosedSplineWraps(float t)
		{
			Vector3[] controlPoints = Vector3Spline.instance.GenerateControlPoints(_path, true);
			Vector3 position = Vector3Spline.instance.Interpolate(controlPoints, true, t);
			// On a closed spline t repeats with period 1, so a whole lap either way lands on the
			// same position; for 0.97, t - 1 = -0.03 checks the negative side.
			AssertNear(position, Vector3Spline.instance.Interpolate(controlPoints, true, t + 1f));
			AssertNear(position, Vector3Spline.instance.Interpolate(controlPoints, true, t - 1f));
			// t = 1 ends the last interval, which closes back on the first point.
			AssertNear(_path[0], Vector3Spline.instance.Interpolate(controlPoints, true, 1f));
		}

		[Fact]
		public void OpenSplineClampsToItsEnds()
		{
			Vector3[] controlPoints = Vector3Spline.instance.GenerateControlPoints(_path, false);
			// Out-of-range t on an open spline is clamped to the ends: 1.3 gives the last point
			// and -0.2 the first.
			AssertNear(_path[_path.Length - 1], Vector3Spline.instance.Interpolate(controlPoints, false, 1.3f));
			AssertNear(_path[0], Vector3Spline.instance.Interpolate(controlPoints, false, -0.2f));
		}

		[Fact]
		public void SplineDistanceIsArcLength()
		{
			// Evenly spaced points 10 apart on one line, so the curve is the segment itself: the
			// arc length is 30 over the whole spline and 15 at the halfway t.
			Vector3[] straight = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 10f), new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, 30f) };
			Vector3[] controlPoints = Vector3Spline.instance.GenerateControlPoints(straight, false);
			Assert.Equal(30.0, Vector3Spline.instance.GetDistance(controlPoints, false, 0f, 1f), 0.001);
			Assert.Equal(15.0, Vector3Spline.instance.GetDistance(controlPoints, false, 0f, 0.5f), 0.001);
		}

		[Fact]
		public void BankingTakesTheShortWayRound()
		{
			float[] controlPoints = AngularInterpolation.instance.GenerateControlPoints(new float[] { 170f, -170f }, false);
			// 170 and -170 are 20 degrees apart across the ±180 seam; the midpoint taken the short
			// way is ±180, hence the absolute value, while blending through zero would give 0.
			Assert.Equal(180.0, Mathf.Abs(AngularInterpolation.instance.Interpolate(controlPoints, false, 0.5f)), 0.01);
		}

		#endregion

		#region Angles and Circles

		[Theory]
		[InlineData(1f, 0f, 0f, 90f)]
		[InlineData(-1f, 0f, 0f, -90f)]
		[InlineData(1f, 0f, 1f, 45f)]
		[InlineData(-1f, 7f, 1f, -45f)]
		[InlineData(0f, 0f, -1f, 180f)]
		public void GetAngleIsPositiveToTheRight(float x, float y, float z, float expected)
		{
			// The angle from forward about up is signed by side: +x is +90 and -x is -90. The y of
			// 7 in (-1, 7, 1) still gives -45, since it lies along the up axis. Straight behind is
			// +180.
			Assert.Equal(expected, MathHelper.GetAngle(Vector3.forward, new Vector3(x, y, z), Vector3.up), 0.01);
		}

		[Fact]
		public void CircleRadiusIsInfiniteOnAStraight()
		{
			Quaternion heading = Quaternion.LookRotation(new Vector3(1f, 0f, 1f));
			// The target lies dead ahead along the heading (1, 0, 1), so no circle fits: the
			// radius is +infinity and the arc distance is the straight one, sqrt(50² + 50²) =
			// sqrt(5000) ≈ 70.71.
			Assert.True(float.IsPositiveInfinity(MathHelper.GetCircleRadius(Vector3.zero, heading, new Vector3(50f, 0f, 50f))));
			Assert.Equal(Math.Sqrt(5000.0), MathHelper.GetArcDistance(Vector3.zero, heading, new Vector3(50f, 0f, 50f)), 0.01);
		}

		// Heading +z from the origin, a right-hand circle of radius 10 centred on (10, 0, 0).
		[Theory]
		[InlineData(30f)]
		[InlineData(90f)]
		[InlineData(150f)]
		public void CircleRadiusAndArcFitAKnownCircle(float degrees)
		{
			float radians = degrees * Mathf.Deg2Rad;
			// The point at θ round the circle from the origin; 90° gives (10, 0, 10). The arc is
			// radius × θ, so 150° gives 10 × 2.618 ≈ 26.18, longer than the chord.
			Vector3 onCircle = new Vector3(10f - 10f * Mathf.Cos(radians), 0f, 10f * Mathf.Sin(radians));
			Assert.Equal(10.0, MathHelper.GetCircleRadius(Vector3.zero, Quaternion.identity, onCircle), 0.01);
			Assert.Equal(10.0 * radians, MathHelper.GetArcDistance(Vector3.zero, Quaternion.identity, onCircle), 0.01);
		}

		#endregion

		#region KDTree

		[Fact]
		public void KDTreeFindsTheNearestPoint()
		{
			// Fixed seed, so the same 600 points and 200 queries come up on every run.
			System.Random random = new System.Random(8);
			Vector3[] points = new Vector3[600];
			for (int i = 0; i < points.Length; ++i)
			{
				points[i] = new Vector3((float)random.NextDouble() * 200f, (float)random.NextDouble() * 10f, (float)random.NextDouble() * 200f);
			}
			KDTree tree = KDTree.MakeFromPoints(points);
			for (int q = 0; q < 200; ++q)
			{
				// Queries reach 20 past the points' box in x and z and 5 in y, so some fall
				// outside it.
				Vector3 query = new Vector3((float)random.NextDouble() * 240f - 20f, (float)random.NextDouble() * 20f - 5f, (float)random.NextDouble() * 240f - 20f);
				int nearest = 0;
				for (int i = 1; i < points.Length; ++i)
				{
					// Brute-force nearest by squared distance; the strict less-than keeps the
					// first of any tie.
					if ((points[i] - query).sqrMagnitude < (points[nearest] - query).sqrMagnitude)
					{
						nearest = i;
					}
				}
				// Distances are compared rather than indices, so a tie between equally near points
				// still passes.
				Assert.Equal((points[nearest] - query).sqrMagnitude, (points[tree.FindNearest(query)] - query).sqrMagnitude);
			}
			// A query on a stored point finds that point itself, at distance zero.
			Assert.Equal(123, tree.FindNearest(points[123]));
		}

		#endregion
	}
}
