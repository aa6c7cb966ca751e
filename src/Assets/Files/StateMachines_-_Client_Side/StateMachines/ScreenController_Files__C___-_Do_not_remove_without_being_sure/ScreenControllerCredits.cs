/*
 * Screen controller with no behaviour of its own: every hook is empty except activation, which
 * calls an equally empty GUI lookup.
 */
using UnityEngine;

public class ScreenControllerCredits : ScreenController
{
	protected override void OnInitialiseInherited()
	{ }
	
	protected override void OnScreenActivatedInherited()
	{
		FindGuiObjects();
	}
	protected override void OnScreenDeactivatedInherited()
	{ }
	
	protected override void OnUpdateInherited()
	{ }
	
	//--------------------------------
	// DATA RELATED FUNCTION
	//--------------------------------
	protected override void OnLocationChangeInherited(string[] info)
	{
	}
	
	private void FindGuiObjects()
	{

	}
	
}
