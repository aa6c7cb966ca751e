/*
 * Runs a home screen with a set of incentive buttons, each of which pays a stud reward once,
 * remembers that in saved game data, and may open a web page or follow a flow link. On location
 * change the gathered flags are read back from `_gameData` and the icons are shown or hidden. On
 * activation the GUI objects are looked up, then each active label gets its reward text. A press
 * pays the reward if it is still available, refreshes the icons and saves through `OnScreenLeave`
 * before leaving the screen.
 */
using UnityEngine;
using System;
using System.Globalization;

public class ScreenControllerCoolHome : ScreenController 
{

	[Serializable]
	public class ButtonData{
		public int _buttonId;
		public bool _incentiveActive = true;
		internal bool _incentiveGathered;
		public int _incentiveValue = 10;
		public string _incentiveName = GlobalDefines._cEmptyString;
		public GUIEd_Object _incentiveImage_Ed;
		public GUIEd_Object _incentiveLable_Ed;
		internal GUIObject _incentiveImage;
		internal GUIObject _incentiveLable;
		public string _linkOnPress = GlobalDefines._cEmptyString;
	}
	public ButtonData[] _incentives;
	
	private void OnButtonPressed1()
	{
		OnButtonPressed(1);
	}
	private void OnButtonPressed2()
	{
		OnButtonPressed(2);
	}
	private void OnButtonPressed3()
	{
		OnButtonPressed(3);
	}
	
	protected override void OnInitialiseInherited()
	{ }
	
	protected override void OnScreenActivatedInherited()
	{
		FindGuiObjects();
		foreach(ButtonData button in _incentives)
		{
			if(button == null)
			{
				continue;	
			}
	        if(button._incentiveActive)
	        {
	            // Shows the paid amount, which is the value times 1000: a value of 10 becomes
	            // 10000 and reads "10,000". The invariant culture keeps the comma grouping. The
	            // label must already be found by `FindGuiObjects`.
	            button._incentiveLable.guiText = string.Format(CultureInfo.InvariantCulture, "{0:N0}", button._incentiveValue*1000);
	        }
		}
	}
	protected override void OnScreenDeactivatedInherited()
	{ }
	
	protected override void OnUpdateInherited()
	{ }
	
	//--------------------------------
	// BUTTON HANDLERS
	//--------------------------------
	private void OnButtonPressed(int buttonId)
	{
		// Handlers pass 1-based ids, so button 1 uses element 0. Only the upper bound is checked.
		int index = buttonId - 1;
		if(index >= _incentives.Length)
		{
		  Debug.LogError("ScreenControllerCoolHome::OnButtonPressed - the button ID passes in is not valid: " + buttonId);  
		  return;
		}
		
        //if available give the user the incentive
        if(_incentives[index]._incentiveActive &&!_incentives[index]._incentiveGathered)
        {
            // The flag is set before the studs are added, so later presses on the same button pay
            // nothing. It is persisted in `OnScreenLeave`.
            _incentives[index]._incentiveGathered = true;
			UpdateStudValue(_incentives[index]._incentiveValue*1000);
        }

        SoundManager.Instance.PlayOneShot3DSound("Menu_Select_02", Vector3.zero);
        
	    SetGuiElements();
		
		//route to the correct game
		OnScreenLeave();
		// Receives the zero-based index, so button 2 (index 1) opens the first page, button 3
		// opens the second, and button 1 opens none.
		openMyUrl(index);
		if(_incentives[index]._linkOnPress != GlobalDefines._cEmptyString)
		{
			OnScreenLeave();
			// If we've been given a null flow, just cancel - this generally means we're 
			// being dragged from one flow to another by some external force, and handling 
			// it is not our responsibility
			if(Facades<FlowFacade>.Instance != null)
		  	{
				Facades<FlowFacade>.Instance.FollowLink(_incentives[index]._linkOnPress);
			}
		}
	}
	
	//--------------------------------
	// DATA RELATED FUNCTION
	//--------------------------------
	protected override void OnLocationChangeInherited(string[] info)
	{
		LookUpInitialData();
		SetGuiElements();
	}

	public void OnScreenLeave() // this needs to be public we can cancel this screen controller from other screen controllers
	{
		// With no game data nothing is written or saved.
		if(_gameData == null)
		{
			return;	
		}
	    foreach(ButtonData button in _incentives)
		{
			if(button == null)
			{
				continue;	
			}
			// Stores 0 for gathered and 1 for still available; `LookUpInitialData` reads this back
			// the same way.
			GlobalDefines._globalDummyValue.setNumber(button._incentiveGathered? 0f : 1f);
	        _gameData.ManageGameData(true,_gameData.GetDataParamIdFromName(button._incentiveName),ref GlobalDefines._globalDummyValue);
		}
        _gameData.Save("money");
        _gameData.Save("incentives");
	}
	private void LookUpInitialData()
	{
	    foreach(ButtonData button in _incentives)
		{
			if(button == null)
			{
				continue;	
			}
	        _gameData.ManageGameData(false,_gameData.GetDataParamIdFromName(button._incentiveName),ref GlobalDefines._globalDummyValue);
	        // A stored 0 means the reward was already taken.
	        button._incentiveGathered = (GlobalDefines._globalDummyValue.getNumber() == 0);
		}
	}
	
	private void SetGuiElements()
	{
		foreach(ButtonData button in _incentives)
		{
			if(button == null)
			{
				continue;	
			}
			if (button._incentiveImage != null)
			{
				// Icon and label are visible only while the incentive is active and not yet
				// gathered. The label is touched only when the image was found.
				button._incentiveImage.active = button._incentiveActive && !button._incentiveGathered;
	        	button._incentiveLable.active = button._incentiveActive && !button._incentiveGathered;
			}
		}
	}
	
	private void FindGuiObjects()
	{
	    foreach(ButtonData button in _incentives)
		{
			if(button == null)
			{
				continue;	
			}
		    // Looks up only what is unresolved, so later activations reuse earlier lookups.
		    if (button._incentiveImage == null)
		    {
		        FindSingleGuiObject(ref button._incentiveImage_Ed, ref button._incentiveImage);
		    } 
		    if (button._incentiveLable == null)
		    {
		        FindSingleGuiObject(ref button._incentiveLable_Ed, ref button._incentiveLable);
		    }
		}

	}
	
	// Using the openURL() function.
	private void openMyUrl (int urlNum)
	{
		Debug.Log("OPEN A URL = "+urlNum);
		if (urlNum == 1)
		{
			Application.OpenURL(GlobalDefines._cLegoWorldOfChimaUrl);
		}
		if (urlNum == 2)
		{
			Application.OpenURL(GlobalDefines._cLegoVideosUrl);
		}
	}
}
