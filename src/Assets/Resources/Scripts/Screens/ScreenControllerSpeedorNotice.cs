/*
 * Shows a notice for a newly unlocked speedor. On location change it either moves straight on when
 * nothing was unlocked, or shows only the unlocked speedor's image. Done routes onward by how the
 * race ended, and Upgrade opens the speedor shop.
 */
using UnityEngine;

public class ScreenControllerSpeedorNotice : ScreenController
{
    #region Variables
    public GUIEd_Object[] _speedorImages_Ed = new GUIEd_Object[17];
	
	private GUIObject[] _speedorImages = new GUIObject[17];
	
	private int _speedorIndex;
	#endregion

    #region Unity Callbacks
	protected override void OnInitialiseInherited()
	{
	}

	protected override void OnScreenActivatedInherited()
	{
		FindGuiObjects();
	}

	protected override void OnScreenDeactivatedInherited()
	{
	}

	protected override void OnUpdateInherited()
	{
	}
	#endregion

	protected override void OnLocationChangeInherited (string[] info)
	{
		if (!GlobalInGameData._pSpeedorUnlocked)
		{
			// When nothing was unlocked, it routes onward at once as if Done were pressed, without
			// drawing anything.
			OnDonePressed();
			return;
		}
		LookUpInitialSpeedor();
		
		SetSpeedorGuiElements();
	}
	
	#region Button Callbacks
	/// <summary>
	/// Replay is checked first and goes to Loading. A completed tournament 1 or 2 goes to
	/// tournament select, and anything else goes to level select.
	/// </summary>
	private void OnDonePressed()
	{
		if (Facades<FlowFacade>.Instance != null)
		{
			if (GlobalInGameData._pReplayPressed)
			{
				Facades<FlowFacade>.Instance.FollowLink("Loading");
			}
			else if (GlobalInGameData._pCompletedStage == LevelEndStage.kTournament1 || GlobalInGameData._pCompletedStage == LevelEndStage.kTournament2)
			{
				Facades<FlowFacade>.Instance.FollowLink("TournamentSelect");
			}
			else
			{
				Facades<FlowFacade>.Instance.FollowLink("LevelSelect");
			}
		}
	}
		
	private void OnUpgradePressed()
	{
		if (Facades<FlowFacade>.Instance != null)
		{
			Facades<FlowFacade>.Instance.FollowLink("SpeedorShop");
		}
	}
	#endregion
	
	private void LookUpInitialSpeedor()
	{		
		// Round-trips the unlocked value through its name string to get an index into the image
		// array.
		_speedorIndex = GlobalDefines.NameId(GlobalDefines.NameString(GlobalInGameData._pUnlockedSpeedor));
	}
	
	/// <summary>
	/// Hides every found image and zeroes its alpha, then shows the one at _speedorIndex at full
	/// alpha.
	/// </summary>
	private void SetSpeedorGuiElements()
	{
		int count = _speedorImages.Length;
		
		for (int i = 0; i < count; i ++)
		{
			if (_speedorImages[i] == null)
			{
				continue;
			}
			
			_speedorImages[i].active = false;
			_speedorImages[i].visible = false;
			_speedorImages[i].alphaInShader = 0;
		}
		
		_speedorImages[_speedorIndex].active = true;
		_speedorImages[_speedorIndex].visible = true;
		_speedorImages[_speedorIndex].alphaInShader = 1;
	}

	private void FindGuiObjects()
	{
		int count = _speedorImages_Ed.Length;
		for (int i = 0; i < count; i++)
		{
			// Fills only empty slots that have an editor object.
			if (_speedorImages[i] == null && _speedorImages_Ed[i] != null)
			{
				FindSingleGuiObject(ref _speedorImages_Ed[i], ref _speedorImages[i]);
			}
		}
	}
}
