/*
 * Draws racing-line debug visuals through a small drawing interface, so the same routines can
 * target Gizmos through the shared gizmosDraw instance or another implementation. DrawPath samples
 * the line into straight segments coloured by sector. DrawNodes marks each node with a sphere.
 * ShowSpline draws a spline straight from a control-point array.
 */
using UnityEngine;

public class RacingLineDebug
{
	public interface Draw
	{
		void SetColor(Color color);
		void DrawLine(Vector3 p0, Vector3 p1);
		void SphereCap(int id, Vector3 position, Quaternion rotation, float radius);
	}
	
	public class GizmosDraw : Draw
	{
		public void SetColor(Color color)
		{
			Gizmos.color = color;
		}
		
		public void DrawLine(Vector3 p0, Vector3 p1)
		{
			Gizmos.DrawLine(p0, p1);
		}
		
		public void SphereCap(int id, Vector3 position, Quaternion rotation, float radius)
		{
			Gizmos.DrawSphere(position, radius);
		}
	}
	
	public static GizmosDraw gizmosDraw = new GizmosDraw();
	
	public static void DrawPath(Draw draw, BaseRacingLine racingLine)
	{
		if(racingLine != null && racingLine.nodes.Count >= 2)
		{			
			Vector3 point0 = racingLine.GetNode(0.0f).position;
			
			// Twenty segments per control-point span, not counting the two end control points. For
			// example, 12 control points give (12-2)*20 = 200 segments.
			float numIterations = (racingLine.racingLinePositionControlPoints.Length - 2)*20;
			
			int sectorCounter = 0;
			if(sectorCounter >= racingLine.sectors.Count)
			{
				draw.SetColor(Color.cyan);
			}
			else
			{
				draw.SetColor(racingLine.sectors[sectorCounter].color);
			}
		
			for (float i = 1.0f; i <= numIterations; i++)
			{
				var percent = i / numIterations;
				Vector3 point1 = racingLine.GetNode(percent).position;
				// Sector boundaries are walked forward only, so sectors must be listed in
				// increasing percentageEndOfSector order. One sample can skip several short
				// sectors, and once past the last sector the colour stays cyan.
				while(sectorCounter < racingLine.sectors.Count && percent > racingLine.sectors[sectorCounter].percentageEndOfSector)
				{
					sectorCounter++;
					if(sectorCounter >= racingLine.sectors.Count)
					{
						draw.SetColor(Color.cyan);
					}
					else
					{
						draw.SetColor(racingLine.sectors[sectorCounter].color);
					}
				}
				draw.DrawLine(point1, point0);
				point0 = point1;
			}
		}
	}	
	
	
	public static void DrawNodes(Draw draw, BaseRacingLine racingLine)
	{
		if(racingLine != null && racingLine.showNodes)
		{
			for (int nodeIndex = 0; nodeIndex < racingLine.nodes.Count; nodeIndex++)
			{
				RacingLineNode node = racingLine.nodes[nodeIndex];
				draw.SetColor(racingLine.nodeColor);
				draw.SphereCap(100000+nodeIndex, node.position, node.rotation, 0.5f);
			}
		}
	}
	
	
	public static void ShowSpline(Draw draw, Vector3[] controlPoints, bool closedPath, Color color)
	{
		int numControlPoints = controlPoints.Length;
		if (numControlPoints >= 4)
		{
			Vector3 point0, point1;
			point0 = Vector3Spline.instance.Interpolate(controlPoints, closedPath, 0.0f);
			
			// The loop bound adds half a step so that float accumulation error cannot drop the
			// final sample at 1.0.
			float step = 1.0f/((numControlPoints-2)*20);
			draw.SetColor(color);
			for (float i = step; i <= 1.0f + step/2.0f; i+= step)
			{
				point1 = Vector3Spline.instance.Interpolate(controlPoints, closedPath, i);
				draw.DrawLine(point1, point0);
				point0 = point1;
			}
		}
	}
}
