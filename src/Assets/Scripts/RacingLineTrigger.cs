/*
 * Splits vehicles entering a branch trigger among several routes by their lateral position at one
 * node of the main line. The wall-to-wall width at that node is divided into equal bands, one per
 * route, and each boundary is shifted by its route's deviance. The vehicle's band picks the route
 * it is sent.
 */
using UnityEngine;
using System.Collections.Generic;

public class RacingLineTrigger : MonoBehaviour
{
	[System.Serializable]
	public class Route
	{
		public BaseRacingLine racingLine;
		public float deviance;
	};
	
	public BaseRacingLine mainRacingLine;
	public int branchNode;
	[SerializeField]
	public List<Route> routes = new List<Route>();
	
	public Transform test;
	
	public void AddRoute(int index)
	{
		Route route = new Route();
		route.racingLine = null;
		route.deviance = 0;
		routes.Insert(index, route);
	}
	
	public void DeleteRoute(int index)
	{
		routes.RemoveAt(index);
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag != "Vehicle")
			return;
		
		if(mainRacingLine == null || branchNode >= mainRacingLine.nodes.Count || routes.Count < 2)
			return;
		
		Transform vehicle = other.transform;
		
		RacingLineNode node = mainRacingLine.nodes[branchNode];
		
		Vector3 nodeDir = node.rotation * Vector3.right;
		Vector3 leftWallPoint = node.position - nodeDir*node.leftWallDistance;
		float trackRoadWidth = node.leftWallDistance + node.rightWallDistance; 
		Vector3 point2vector = vehicle.position - leftWallPoint;
		//project it on track direction
		Vector3 projected = Vector3.Project(point2vector, nodeDir);
		// Distance along the node's right axis from the left wall point, which is 0 at the left
		// wall and trackRoadWidth at the right wall.
		float aheadValue = projected.magnitude;
		float aheadLastMax = 0;

		int i = 0;
		int numRamps = routes.Count - 1;
		float routeBandWidth = 1.0f/routes.Count;
		int routeIndex = -1;
		if(aheadValue < 0)
			routeIndex = 0;
		
		for(; i < numRamps; ++i)
		{
			float t = routeBandWidth*(i+1);
			// With 3 routes the band width is 1/3. For a deviance of 0.5 on a 30-unit road, the
			// first boundary is Lerp(0, 30, 1/3 + 0.5/3) = 15. Lerp clamps the ramp to the road
			// width.
			float rampValue = t + routes[i].deviance*routeBandWidth;
			float aheadMax = Mathf.Lerp(0, trackRoadWidth, rampValue);
			if(aheadValue >= aheadLastMax && aheadValue <= aheadMax)
			{
				routeIndex = i;
				break;
			}
			aheadLastMax = aheadMax;
		}
		
		// A vehicle past every boundary falls through to the last route, because i equals numRamps
		// after the loop.
		if(routeIndex == -1)
		{
			routeIndex = i;
		}
		
		if(Debug.isDebugBuild)
		{
			Debug.Log(other.name + " HIT ROUTE " + routes[routeIndex].racingLine.name);
		}
		
		other.SendMessage("SwitchRacingLine", routes[routeIndex].racingLine);
	}
}
