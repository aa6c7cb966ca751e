/*
 * Shows the tournament selection screen: it marks which tournaments and routes are unlocked from
 * saved route data and sends the player to level select for the chosen one. On a location change
 * the three steps must run in this order. findUnlockedRoutes first sets GlobalInGameData's
 * tournament number, and LookUpInitalData uses that number to set each tournament's unlocked
 * state, buttons and route flags. SetGuiElements then shows lock icons and route blocks from those
 * results. After a stage is completed, the unlocked tournament's character art brightens from dark
 * gray to white over successive frames.
 */
using System;
using DeepThought;
using UnityEngine;

public class ScreenControllerTournament : ScreenController
{
	#region Initialisation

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
		// Raises all three channels by 0.01 per frame starting from 0.1. The colour is applied
		// before each step, so it reaches white after about 90 frames and then stays there.
		if (_tournamentRef != null)
		{
			this._tournamentRef._characters.uniformColor = this._unLockedTournamentCol;
			if (this._unLockedTournamentCol.r < 1f)
			{
				this._unLockedTournamentCol.r += 0.01f;
				this._unLockedTournamentCol.g += 0.01f;
				this._unLockedTournamentCol.b += 0.01f;
			}
		}
	}

	protected override void OnLocationChangeInherited(string[] info)
	{
		findUnlockedRoutes();
		LookUpInitalData();
		SetGuiElements();
	}

	/// <summary>
	/// The first tournament has no lock check; the other two require their lock icon to be hidden.
	/// </summary>
	private void OnButtonPress1()
	{
		GlobalInGameData.setTournamentNum(0);
		Facades<FlowFacade>.Instance.FollowLink("LevelSelect");
	}

	private void OnButtonPress2()
	{
		if (!this._tournamentElements[1]._lockIcon.visible)
		{
			GlobalInGameData.setTournamentNum(1);
			Facades<FlowFacade>.Instance.FollowLink("LevelSelect");
		}
	}

	private void OnButtonPress3()
	{
		if (!this._tournamentElements[2]._lockIcon.visible)
		{
			GlobalInGameData.setTournamentNum(2);
			Facades<FlowFacade>.Instance.FollowLink("LevelSelect");
		}
	}
	#endregion

	#region Private methods

	/// <summary>
	/// When _gameData is null nothing is set, so the tournament elements keep their previous state.
	/// </summary>
	private void LookUpInitalData()
	{
		if (this._gameData == null)
		{
			return;
		}
		int tournamentIndex = 0;
		int routeOffset = 0;

		foreach (ScreenControllerTournament.TournamentElements tournamentElements in this._tournamentElements)
		{
			// Every tournament up to the current tournament number is unlocked; this method only
			// ever sets the flag to true.
			if (tournamentIndex <= GlobalInGameData._pTournamentNum)
			{
				tournamentElements._unlocked = true;
			}
			if (tournamentElements._raceButtonNew != null)
			{
				tournamentElements._raceButtonNew.active = false;
			}
			if (!tournamentElements._unlocked)
			{
				if (tournamentElements._characters != null)
				{
					// A locked tournament gets dark gray character art, has both race buttons
					// switched off and has every route flagged locked.
					tournamentElements._characters.uniformColor = new Color(0.1f, 0.1f, 0.1f, 1f);
					tournamentElements._raceButtonNew.active = false;
				}
				if (tournamentElements._raceButton != null)
				{
					tournamentElements._raceButton.active = false;
				}
				for (int j = 0; j < GlobalDefines._cNumberOfRoutes; j++)
				{
					tournamentElements._raceUnlocked[j] = false;
				}
			}
			else
			{
				if (tournamentElements._characters != null)
				{
					// A completed-stage value of 1 makes this tournament the fade target. Its
					// colour restarts at 0.1 gray and the new-race button replaces the normal one.
					// If several unlocked tournaments match, the last one wins.
					if (GlobalInGameData._pCompletedStage == 1)
					{
						this._tournamentRef = tournamentElements;
						this._unLockedTournamentCol.r = 0.1f;
						this._unLockedTournamentCol.g = 0.1f;
						this._unLockedTournamentCol.b = 0.1f;
						this._unLockedTournamentCol.a = 1f;

						tournamentElements._raceButtonNew.active = true;
						tournamentElements._raceButton.active = false;
					}
					else
					{
						tournamentElements._characters.uniformColor = Color.white;
					}
				}
				if (tournamentElements._raceButton != null)
				{
					if (GlobalInGameData._pCompletedStage < 1)
					{
						tournamentElements._raceButton.active = true;
						tournamentElements._raceButtonNew.active = false;
					}
				}
				for (int k = 0; k < GlobalDefines._cNumberOfRoutes; k++)
				{
					// Route slots are 1-based, and each unlocked tournament takes the next
					// _cNumberOfRoutes slots. With R routes the second tournament reads slots R+1
					// to 2R. A saved value of 1 marks a route unlocked.
					this._gameData.ManageSavedRouteData(false, GameDataFacade.DATA_PARAM.SAVED_ROUTE_DATA_FIRST, ref GlobalDefines._globalDummyValue, k + 1 + routeOffset);
					tournamentElements._raceUnlocked[k] = ((int)GlobalDefines._globalDummyValue.getNumber() == 1);
				}
				routeOffset += GlobalDefines._cNumberOfRoutes;
				tournamentIndex++;
			}
		}
	}

	private void SetGuiElements()
	{
		int tournamentIndex = 0;
		foreach (ScreenControllerTournament.TournamentElements tournamentElements in this._tournamentElements)
		{
			if (tournamentElements._lockIcon != null)
			{
				if (tournamentIndex <= GlobalInGameData._pTournamentNum)
				{
					tournamentElements._lockIcon.visible = false;
				}
			}
			for (int i = 0; i < GlobalDefines._cNumberOfRoutes; i++)
			{
				if (tournamentElements._raceUnlockBlocks[i] != null)
				{
					// A route block shows only when both its tournament and that route are
					// unlocked.
					tournamentElements._raceUnlockBlocks[i].visible = tournamentElements._unlocked && tournamentElements._raceUnlocked[i];
				}
			}
			tournamentIndex++;
		}
	}

	/// <summary>
	/// Resolves only references that are still null, so repeated activations keep objects already
	/// found.
	/// </summary>
	private void FindGuiObjects()
	{
		foreach (ScreenControllerTournament.TournamentElements tournamentElements in this._tournamentElements)
		{
			if (tournamentElements != null)
			{
				if (tournamentElements._characters == null)
				{
					this.FindSingleGuiObject(ref tournamentElements._characters_Ed, ref tournamentElements._characters);
				}
				if (tournamentElements._raceButton == null)
				{
					this.FindSingleGuiObject(ref tournamentElements._raceButton_Ed, ref tournamentElements._raceButton);
				}
				if (tournamentElements._raceButtonNew == null)
				{
					this.FindSingleGuiObject(ref tournamentElements._raceButtonNew_Ed, ref tournamentElements._raceButtonNew);
				}
				if (tournamentElements._lockIcon == null)
				{
					this.FindSingleGuiObject(ref tournamentElements._lockIcon_Ed, ref tournamentElements._lockIcon);
				}
				for (int j = 0; j < GlobalDefines._cNumberOfRoutes; j++)
				{
					if (tournamentElements._raceUnlockBlocks[j] == null)
					{
						this.FindSingleGuiObject(ref tournamentElements._raceUnlockBlocks_Ed[j], ref tournamentElements._raceUnlockBlocks[j]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Sums the saved first-route values for slots 1 to 12 and turns the total into a tournament
	/// number.
	/// </summary>
	private void findUnlockedRoutes()
	{
		int unlockedRoutes = 0;
		for (int i = 0; i < 12; i++)
		{
			this._gameData.ManageSavedRouteData(false, GameDataFacade.DATA_PARAM.SAVED_ROUTE_DATA_FIRST, ref GlobalDefines._globalDummyValue, i + 1);
			unlockedRoutes += (int)GlobalDefines._globalDummyValue.getNumber();
		}
		Debug.Log("<<******* UNLOCKED ROUTES = " + unlockedRoutes + " ********>>");
		// If exactly _cNumberOfRoutes routes are unlocked and the STARS_EARNED value for slot 6 is
		// non-zero, slot 7 is saved as unlocked and added to the count.
		if (unlockedRoutes == GlobalDefines._cNumberOfRoutes)
		{
			this._gameData.ManageSavedRouteData(false, GameDataFacade.DATA_PARAM.STARS_EARNED, ref GlobalDefines._globalDummyValue, 6);
			if (GlobalDefines._globalDummyValue.getNumber() != 0f)
			{
				GlobalDefines._globalDummyValue.setNumber(1f);
				this._gameData.ManageSavedRouteData(true, GameDataFacade.DATA_PARAM.SAVED_ROUTE_DATA_FIRST, ref GlobalDefines._globalDummyValue, 7);
				Debug.Log("AUTO OPENING TOURNAMENT 2");
				unlockedRoutes++;
			}
		}
		// Subtracting one before dividing keeps a full set of routes in the current tournament.
		// With R routes per tournament, R unlocked gives (R-1)/R = 0, while R plus the extra slot
		// gives R/R = 1. A count of zero stays zero.
		if (unlockedRoutes > 0)
		{
			unlockedRoutes--;
		}
		Debug.Log("<<******* UNLOCKED ROUTES = " + unlockedRoutes + " ********>>");
		GlobalInGameData.setTournamentNum(unlockedRoutes / GlobalDefines._cNumberOfRoutes);
	}

	/// <summary>
	/// Clearing the completed stage stops the new-race highlight and fade from being set up on the
	/// next visit.
	/// </summary>
	private void OnBackButtonRelease()
	{
		SoundManager.Instance.PlayOneShot3DSound("Menu_Back_02", Vector3.zero);
		GlobalInGameData._pCompletedStage = 0;
	}
	#endregion

	#region Private fields
    private TournamentElements _tournamentRef;
    private Color _unLockedTournamentCol = new Color(0.1f, 0.1f, 0.1f, 1f);
	public ScreenControllerTournament.TournamentElements[] _tournamentElements;
	#endregion

	#region Private Classes

	/// <summary>
	/// Holds the editor references and runtime state for one tournament; the route arrays are sized
	/// by _cNumberOfRoutes.
	/// </summary>
	[Serializable]
	public class TournamentElements
	{
		public bool _unlocked;

		public GUIEd_Object _lockIcon_Ed;

		public GUIEd_Object _characters_Ed;

		public GUIEd_Object _raceButton_Ed;

		public GUIEd_Object _raceButtonNew_Ed;


		internal GUIObject _lockIcon;

		internal GUIObject _characters;

		internal GUIObject _raceButton;

		internal GUIObject _raceButtonNew;

		public GUIEd_Object[] _raceUnlockBlocks_Ed = new GUIEd_Object[GlobalDefines._cNumberOfRoutes];

		internal bool[] _raceUnlocked = new bool[GlobalDefines._cNumberOfRoutes];

		internal GUIObject[] _raceUnlockBlocks = new GUIObject[GlobalDefines._cNumberOfRoutes];
	}
	#endregion
}
