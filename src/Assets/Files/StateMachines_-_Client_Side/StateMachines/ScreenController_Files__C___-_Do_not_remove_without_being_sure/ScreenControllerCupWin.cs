/*
 * Shows the cup reward for the stage stored in `GlobalInGameData._pCompletedStage`. On location
 * change all cup visuals are hidden, then the set for that stage is shown, the reward label is
 * filled and the studs are added to `_gameData`. While `cupLblRef` is set, which happens only for
 * stage 1, each update counts time and swaps the visibility of that label and the reward label.
 * The done button plays a sound and follows the "EndOfRace" link.
 */
using UnityEngine;
using System;
using System.Globalization;

public class ScreenControllerCupWin : ScreenController 
{
	[Serializable]
	public class CupWinData{
		public CupWinData()
		{
		}
	}
	
	public GUIEd_Object royalCupImg;
    public GUIEd_Object cupWon_RoyalLbl;
	public GUIEd_Object royalCupUnlock;
	
	public GUIEd_Object tribalCupImg;
    public GUIEd_Object cupWon_TribalLbl;
	public GUIEd_Object tribalCupUnlock;
	
	public GUIEd_Object superCupImg;
    public GUIEd_Object cupWon_SuperLbl;
	public GUIEd_Object superCupUnlock;
	
	public GUIEd_Object studRewardLbl;
	
	private float timeToEnd;
	private float cycleTimer;
	private GUIEd_Object cupLblRef;
	
	
	private float timeToEndMax = 10f;
	private float cycleTimeMax = 3f;
	
	
	protected override void OnInitialiseInherited()
	{ }
	
	protected override void OnScreenActivatedInherited()
	{

		Debug.Log("CUPWIN");
		cycleTimer = 0f;
		timeToEnd = 0f;
	}
	protected override void OnScreenDeactivatedInherited()
	{ }
	
	
	protected override void OnUpdateInherited()
	{ 
		if(cupLblRef != null)
		{
			// Time accumulates each frame. Once it passes `cycleTimeMax` (3 s) both labels flip
			// and the count restarts. For stage 1 the unlock label starts shown and the reward
			// label hidden, so they alternate.
			cycleTimer +=  Time.deltaTime;
			if(cycleTimer > cycleTimeMax)
			{
				cycleTimer = 0;
				cupLblRef.isActive = !cupLblRef.isActive;
				studRewardLbl.isActive = !studRewardLbl.isActive;
			}
		}
	}
	
	
	//--------------------------------
	// DATA RELATED FUNCTION
	//--------------------------------
	protected override void OnLocationChangeInherited(string[] info)
	{
		SetGuiElements();
	}
	
	private void SetGuiElements()
	{
		tribalCupImg.isActive = false;
        cupWon_TribalLbl.isActive = false;
		tribalCupUnlock.isActive = false;
		
		royalCupImg.isActive = false;
        cupWon_RoyalLbl.isActive = false;
		royalCupUnlock.isActive = false;
		
		superCupImg.isActive = false;
        cupWon_SuperLbl.isActive = false;
		superCupUnlock.isActive = false;
		
		cupLblRef = null;
		
		studRewardLbl.isActive = false;
		int studsWon = 0;
		// Stage 1 pays 250,000, stage 2 pays 500,000 and shows the reward label, and stage 3 pays
		// 1,000,000. Any other stage pays 0 with everything hidden.
		switch(GlobalInGameData._pCompletedStage)
		{
			case 1:
				tribalCupImg.isActive = true;
				cupWon_TribalLbl.isActive = true;
				royalCupUnlock.isActive = true;
				studsWon = 250000;
				cupLblRef = royalCupUnlock;
			break;
			
			case 2:
				royalCupImg.isActive = true;
				cupWon_RoyalLbl.isActive = true;
	        	studsWon = 500000;
				superCupUnlock.isActive = false;
				studRewardLbl.isActive = true;
				
			break;
			
			case 3:
				superCupImg.isActive = true;
				cupWon_SuperLbl.isActive = true;
	        	studsWon = 1000000;
			break;
			
			default:
			break;
		}
		
		// For example, 250000 becomes "250,000" with the invariant culture.
		studRewardLbl._object.guiText = string.Format(CultureInfo.InvariantCulture, "{0:N0}",studsWon);
		// The studs are added on every location change to this screen.
		_gameData.ModifyStuds(studsWon);
	}
	
	
	private void FindGuiObjects()
	{

	}
	
	//--------------------------------
	// BUTTON HANDLERS
	//--------------------------------
	private void OnButtonReleaseDone()
	{
		SoundManager.Instance.PlayOneShot3DSound("Menu_Select_02", Vector3.zero);
		Facades<FlowFacade>.Instance.FollowLink("EndOfRace");
	}
	
}
