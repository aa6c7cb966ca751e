/*
 * Shows every achievement three at a time across three bars, scrolling as a wrap-around loop. On
 * location change it transfers loaded stat data once per game and copies all achievements from the
 * facade lookup. It counts the completed ones, moves completed vault achievements to the front and
 * resets to the top. LookUpData then copies the data for three consecutive indices into the bars,
 * and SetGuiElements pushes that data onto their GUI objects. Up and down shift the top index by
 * one and repeat those two steps. The bars' GUI objects are resolved from their editor references
 * on activation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenControllerAchievements : ScreenController
{	
	#region -variables
	/// <summary>
	/// Bar count, which also sizes the index buffer; the three slots are top, middle and bottom.
	/// </summary>
	const int		_cNumBars = 3;

	public AchievementBar[]	_bars = new AchievementBar[_cNumBars];
		
	int[]			_lookUpIndexes = new int[_cNumBars];
	
	int				_currentIndex;
	int				_numAchievementsCompleted;
	
	List<Achievement>	_allAchievements;
	#endregion
	// infinite scrolling loop index manipulation
	private int _pIndexTop {
		get {
			return _currentIndex;
		}
		// Wraps by one step only: with 5 achievements, setting -1 gives 4 and setting 5 gives 0.
		set {
			_currentIndex = value;
			if(_currentIndex < 0)
			{
				_currentIndex = _allAchievements.Count - 1;
			}
			if(_currentIndex > (_allAchievements.Count - 1))
			{
				_currentIndex = 0;
			}
		}
	}
	/// <summary>
	/// The middle and bottom bars follow the top with wrap-around. With 5 achievements and top 4,
	/// they get 0 and 1. With 2 achievements and top 0, they get 1 and 0.
	/// </summary>
	private int _pIndexMiddle {
		get {
			int ret = _pIndexTop + 1;
			if(ret < 0)
			{
				ret = _allAchievements.Count - 1;
			}
			if(ret > (_allAchievements.Count - 1))
			{
				ret = 0;
			}
			return ret;
		} 
	}
	private int _pIndexBottom {
		get {
			int ret = _pIndexMiddle + 1;
			if(ret < 0)
			{
				ret = _allAchievements.Count - 1;
			}
			if(ret > (_allAchievements.Count - 1))
			{
				ret = 0;
			}
			return ret;
		} 
	}
		
	#region -screen handler functions
	//NOTE - overriden from main class
	protected override void OnInitialiseInherited()
	{
		// NOTE nothing to do here mate
	}
		
	//NOTE - overriden from main class
	protected override void OnScreenActivatedInherited()
	{
		// order is slightly different here cause we want to do our intialisation stuff first
		FindGuiObjects();		
	}
	
	//NOTE - overriden from main class
	protected override void OnScreenDeactivatedInherited()
	{
	}
	
	//NOTE - overriden from main class
	protected override void OnUpdateInherited()
	{
	}
	
	//NOTE - overriden from main class
	protected override void OnLocationChangeInherited(string[] info)
	{		
		// The global flag makes the stat transfer happen only on the first visit, across every
		// screen instance.
		if(_gameData != null && !GlobalInGameData._hasLoadedAchis)
		{
			GlobalInGameData._hasLoadedAchis = true;
			
			_gameData.TransferLoadedStatData();
		}
		
		// Returning here can leave _allAchievements null, which the up and down handlers check
		// for.
		if (AchievementsFacade.GetInstance() == null) return;
		
		_numAchievementsCompleted 	= 0;
		if(_allAchievements == null)
		{
			_allAchievements			= new List<Achievement>();
		}
		else
		{
			_allAchievements.Clear();
		}
		
		// Facade order is kept apart from the vault reordering below, which runs before the index
		// is reset to the top.
		foreach (Achievement achievement in AchievementsFacade.GetInstance().AchievementLookup.Values)
		{			
			_allAchievements.Add(achievement);
			if(achievement.HasCompleted)
			{
				_numAchievementsCompleted++;
			}				
		}
		
		ReorderVaultAchievements();
		
		_currentIndex					= 0;
		
		LookUpData();
		SetGuiElements();
	}
	
	// Event Sinks
	private void OnUpPressed()
	{
		if (_allAchievements == null || _allAchievements.Count == 0) return;
		_pIndexTop--;
		
		LookUpData();
		SetGuiElements();
	}
	
	private void OnDownPressed()
	{
		if (_allAchievements == null || _allAchievements.Count == 0) return;
		_pIndexTop++;
		
		LookUpData();
		SetGuiElements();
	}
	#endregion
	
	
	#region - real data funcs
	private void LookUpData()
	{
		// With no achievements the bars keep their previous data.
		if (_allAchievements.Count == 0) return;
		_lookUpIndexes[0] 		= _pIndexTop;
		_lookUpIndexes[1] 	= _pIndexMiddle;
		_lookUpIndexes[2] 		= _pIndexBottom;

		for (int i = 0; i < _cNumBars; i++)
		{
			if(_bars[i] != null && _allAchievements[_lookUpIndexes[i]] != null)
			{
				_bars[i]._unlocked		= _allAchievements[_lookUpIndexes[i]].HasCompleted;
					
				_bars[i]._nameId		= _allAchievements[_lookUpIndexes[i]].NameId;
				_bars[i]._descId		= _allAchievements[_lookUpIndexes[i]].DescId;
					
				_bars[i]._imageType		= GetAchiCatagoryImageType(_allAchievements[_lookUpIndexes[i]].Category);
				
				// A completed vault achievement shows its second description in place of the
				// first.
				if(_allAchievements[_lookUpIndexes[i]].Tags.Contains("vault") && _bars[i]._unlocked)
				{
					_bars[i]._descId	= _allAchievements[_lookUpIndexes[i]].DescId1;
				}
			}
		}
	}
	
	void SetGuiElements()
	{
		// Locked and ticked icons are opposites, and exactly one category icon matches each of the
		// six image types the bar can show.
		foreach(AchievementBar bar in _bars)
		{
			if(bar == null) continue;
				
			if(bar._descText != null)
				bar._descText.guiText		= bar._descId;
			if(bar._nameText != null)
				bar._nameText.guiText		= bar._nameId;
						
			if(bar._lockedIcon != null)
				bar._lockedIcon.active		= !bar._unlocked;
			if(bar._tickedIcon != null)
				bar._tickedIcon.active		= bar._unlocked;
						
			if(bar._chi != null)
				bar._chi.active				= bar._imageType == IMAGE_TYPES.CHI;
			if(bar._flag != null)
				bar._flag.active			= bar._imageType == IMAGE_TYPES.FLAG;
			if(bar._head != null)
				bar._head.active			= bar._imageType == IMAGE_TYPES.HEAD;
			if(bar._parts != null)
				bar._parts.active			= bar._imageType == IMAGE_TYPES.PARTS;
			if(bar._stud != null)
				bar._stud.active			= bar._imageType == IMAGE_TYPES.STUD;
			if(bar._timer != null)
				bar._timer.active			= bar._imageType == IMAGE_TYPES.TIMER;
		}
	}	
	#endregion

	#region - gui finders
	/// <summary>
	/// Only unresolved references are looked up, so repeat activations skip objects already found.
	/// </summary>
	void FindGuiObjects()
	{
		foreach(AchievementBar bar in _bars)
		{
			if(bar == null) continue;
				
			if(bar._nameText == null)
			{
				FindSingleGuiObject(ref bar._nameText_Ed, ref bar._nameText);
			}
			if(bar._descText == null)
			{
				FindSingleGuiObject(ref bar._descText_Ed, ref bar._descText);
			}
				
			if(bar._lockedIcon == null)
			{
				FindSingleGuiObject(ref bar._lockedIcon_Ed, ref bar._lockedIcon);
			}
			if(bar._tickedIcon == null)
			{
				FindSingleGuiObject(ref bar._tickedIcon_Ed, ref bar._tickedIcon);
			}	
				
			if(bar._chi == null)
			{
				FindSingleGuiObject(ref bar._chi_Ed, ref bar._chi);
			}
			if(bar._flag == null)
			{
				FindSingleGuiObject(ref bar._flag_Ed, ref bar._flag);
			}
			if(bar._head == null)
			{
				FindSingleGuiObject(ref bar._head_Ed, ref bar._head);
			}
			if(bar._parts == null)
			{
				FindSingleGuiObject(ref bar._parts_Ed, ref bar._parts);
			}
			if(bar._stud == null)
			{
				FindSingleGuiObject(ref bar._stud_Ed, ref bar._stud);
			}
			if(bar._timer == null)
			{
				FindSingleGuiObject(ref bar._timer_Ed, ref bar._timer);
			}
		}
	}
	#endregion
	
	#region - vault funcs
	/// <summary>
	/// Inserting at 0 shifts item i to i+1, which is then removed, so later items keep their
	/// positions. For example, [A, B, V] with V at 2 becomes [V, A, B, V] and then [V, A, B].
	/// Several vault items end up in reverse of their original order: [V1, X, V2] becomes [V2, V1,
	/// X].
	/// </summary>
	private void ReorderVaultAchievements()
	{		
		for(int i = 0; i < _allAchievements.Count; i++)
		{
			if(_allAchievements[i].HasCompleted && _allAchievements[i].Tags.Contains("vault"))
			{
				_allAchievements.Insert(0, _allAchievements[i]);
				
				_allAchievements.RemoveAt(i + 1);
			}
		}
	}
	#endregion
}
