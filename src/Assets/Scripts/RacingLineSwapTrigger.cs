/*
 * When a vehicle enters, sends it the alternative racing line by SendMessage after enabling its
 * AI. If no line is set, disables its AI instead.
 */
using UnityEngine;

public class RacingLineSwapTrigger : MonoBehaviour
{
	public BaseRacingLine alternativeRacingLine;
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag != "Vehicle")
			return;
			
		if(alternativeRacingLine)
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log(other.name + " SWAP TO ROUTE " + alternativeRacingLine.name);
			}
			other.SendMessage("EnableAi");
			other.SendMessage("SwitchRacingLine", alternativeRacingLine);
		}
		else
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log(other.name + " DISABLED AI " );
			}
			other.SendMessage("DisableAi");
		}
	}
	
	public void OnDrawGizmosSelected()
	{
		if(alternativeRacingLine != null)
		{
			alternativeRacingLine.OnDrawGizmosSelected();
		}
	}
}
