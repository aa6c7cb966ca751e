/*
 * Sends each vehicle entering the trigger to a uniformly random route of the linked branch
 * trigger. The integer Random.Range excludes its upper bound, so the index stays in range.
 */
using UnityEngine;

public class RacingLineTriggerAI : MonoBehaviour
{
	public RacingLineTrigger racingLineTrigger;
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag != "Vehicle")
			return;
		
		int randomIndex = Random.Range(0, racingLineTrigger.routes.Count);
		
		if(Debug.isDebugBuild)
		{
			Debug.Log(other.name + " SELECTED ROUTE " + racingLineTrigger.routes[randomIndex].racingLine.name);
		}
		other.SendMessage("SwitchRacingLine", racingLineTrigger.routes[randomIndex].racingLine);
	}
}
