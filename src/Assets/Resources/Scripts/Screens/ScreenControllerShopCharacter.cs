using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character customisation screen. Head, torso and legs each cycle through a character list showing
/// centre, left and right neighbours. Locked parts can be browsed but are not kept on leaving.
/// </summary>
public class ScreenControllerShopCharacter : ScreenController
{
	private const float _alphaUsable = 1f;
	private const float _alphaUnUsable = 0.4f;
	
	// special - these aren't really similar to how screens are currently implemented... 
	// GUIEd_Object
	public GUIEd_Object _lockedIconHead_Ed;
	public GUIEd_Object _lockedIconHeadLeft_Ed;
	public GUIEd_Object _lockedIconHeadRight_Ed;
	public GUIEd_Object _lockedIconTorso_Ed;
	public GUIEd_Object _lockedIconTorsoLeft_Ed;
	public GUIEd_Object _lockedIconTorsoRight_Ed;
	public GUIEd_Object _lockedIconLegs_Ed;
	public GUIEd_Object _lockedIconLegsLeft_Ed;
	public GUIEd_Object _lockedIconLegsRight_Ed;
	public GUIEd_Object _studsLabel_Ed;
	// initial character ids, for resetting or restoring locked selections
	private int _charInitialHead;
	private int _charInitialTorso;
	private int _charInitialLegs;
	// current list indices
	private int _currentCharHeadIndex;
	private int _currentCharTorsoIndex;
	private int _currentCharLegsIndex;
	// GUIObject
	private GUIObject _lockedIconHead;
	private GUIObject _lockedIconHeadLeft;
	private GUIObject _lockedIconHeadRight;
	private GUIObject _lockedIconTorso;
	private GUIObject _lockedIconTorsoLeft;
	private GUIObject _lockedIconTorsoRight;
	private GUIObject _lockedIconLegs;
	private GUIObject _lockedIconLegsLeft;
	private GUIObject _lockedIconLegsRight;
	private GUIObject _studsLabel;

	// also special, this handles the character images ** weird things all over **
	public List<GUIEd_Object> _imagesHead_Ed = new List<GUIEd_Object>(17);
	public List<GUIEd_Object> _imagesHeadLeft_Ed = new List<GUIEd_Object>(17);
	public List<GUIEd_Object> _imagesHeadRight_Ed = new List<GUIEd_Object>(17);
	public List<GUIEd_Object> _imagesTorso_Ed = new List<GUIEd_Object>(17);
	public List<GUIEd_Object> _imagesTorsoLeft_Ed = new List<GUIEd_Object>(17);
	public List<GUIEd_Object> _imagesTorsoRight_Ed = new List<GUIEd_Object>(17);
	public List<GUIEd_Object> _imagesLegs_Ed = new List<GUIEd_Object>(17);
	public List<GUIEd_Object> _imagesLegsLeft_Ed = new List<GUIEd_Object>(17);
	public List<GUIEd_Object> _imagesLegsRight_Ed = new List<GUIEd_Object>(17);
	private GUIObject _dummyPasser;			// an intermediary between GUIEd_Objs and GUIObject
	private GUIEd_Object _dummyPasser_Ed;	// an additional intermediary for handling the temporary nature of _dummyPasser
	/// <summary>
	/// Highest valid list index: 16 for 17 slots. It is lowered after WeedOutUnusedPlayerCharacters
	/// removes entries.
	/// </summary>
	private int _charIdMax = 16;
	private List<bool> _headLocked = new List<bool>(17);
	private List<bool> _torsoLocked = new List<bool>(17);
	private List<bool> _legsLocked = new List<bool>(17);
	private List<ImageData> _imagesHead = new List<ImageData>(17);
	private List<ImageData> _imagesHeadLeft = new List<ImageData>(17);
	private List<ImageData> _imagesHeadRight = new List<ImageData>(17);
	private List<ImageData> _imagesTorso = new List<ImageData>(17);
	private List<ImageData> _imagesTorsoLeft = new List<ImageData>(17);
	private List<ImageData> _imagesTorsoRight = new List<ImageData>(17);
	private List<ImageData> _imagesLegs = new List<ImageData>(17);
	private List<ImageData> _imagesLegsLeft = new List<ImageData>(17);
	private List<ImageData> _imagesLegsRight = new List<ImageData>(17);

	// index properties - wrap around the list of characters
	private int _pHeadCentreIndex
	{
		get
		{
			return _currentCharHeadIndex;
		}
		set
		{
			_currentCharHeadIndex = value;
			if(_currentCharHeadIndex < 0)
			{
				_currentCharHeadIndex = _charIdMax;
			}
			if(_currentCharHeadIndex > _charIdMax)
			{
				_currentCharHeadIndex = 0;
			}
		}
	}
	
	/// <summary>
	/// The left neighbour wraps, so centre 0 gives _charIdMax.
	/// </summary>
	private int _pHeadLeftIndex
	{
		get
		{
			int index = _pHeadCentreIndex - 1;
			if(index < 0)
			{
				index = _charIdMax;
			}
			if(index > _charIdMax)
			{
				index = 0;
			}
			return index;
		}
	}
	
	/// <summary>
	/// The right neighbour wraps, so centre _charIdMax gives 0.
	/// </summary>
	private int _pHeadRightIndex
	{
		get
		{
			int index = _pHeadCentreIndex + 1;
			if(index < 0)
			{
				index = _charIdMax;
			}
			if(index > _charIdMax)
			{
				index = 0;
			}
			return index;
		}
	}
	
	private int _pTorsoCentreIndex
	{
		get
		{
			return _currentCharTorsoIndex;
		}
		set
		{
			_currentCharTorsoIndex = value;
			if(_currentCharTorsoIndex < 0)
			{
				_currentCharTorsoIndex = _charIdMax;
			}
			if(_currentCharTorsoIndex > _charIdMax)
			{
				_currentCharTorsoIndex = 0;
			}
		}
	}
	
	private int _pTorsoLeftIndex
	{
		get
		{
			int index = _pTorsoCentreIndex - 1;
			if(index < 0)
			{
				index = _charIdMax;
			}
			if(index > _charIdMax)
			{
				index = 0;
			}
			return index;
		}
	}
	
	private int _pTorsoRightIndex
	{
		get
		{
			int index = _pTorsoCentreIndex + 1;
			if(index < 0)
			{
				index = _charIdMax;
			}
			if(index > _charIdMax)
			{
				index = 0;
			}
			return index;
		}
	}
	
	private int _pLegsCentreIndex
	{
		get
		{
			return _currentCharLegsIndex;
		}
		set
		{
			_currentCharLegsIndex = value;
			if(_currentCharLegsIndex < 0)
			{
				_currentCharLegsIndex = _charIdMax;
			}
			if(_currentCharLegsIndex > _charIdMax)
			{
				_currentCharLegsIndex = 0;
			}
		}
	}
	
	private int _pLegsLeftIndex
	{
		get
		{
			int index = _pLegsCentreIndex - 1;
			if(index < 0)
			{
				index = _charIdMax;
			}
			if(index > _charIdMax)
			{
				index = 0;
			}
			return index;
		}
	}
	
	private int _pLegsRightIndex
	{
		get
		{
			int index = _pLegsCentreIndex + 1;
			if(index < 0)
			{
				index = _charIdMax;
			}
			if(index > _charIdMax)
			{
				index = 0;
			}
			return index;
		}
	}


    protected override void OnInitialiseInherited()
    {
		// set bools for values
		for(int i = 0; i < _headLocked.Capacity; ++i)
		{
			_headLocked.Insert(i,false);
		}
		for(int i = 0; i < _torsoLocked.Capacity; ++i)
		{
			_torsoLocked.Insert(i,false);
		}
		for(int i = 0; i < _legsLocked.Capacity; ++i)
		{
			_legsLocked.Insert(i,false);
		}
		
		// find object, which references the supplemental objects
		FindGuiObjects();
		
		// for the first time play in the game, don't bother with the first time play flag - because it can't be satisfied yet anyway
		if(GlobalInGameData._firstTimePLay && !GlobalInGameData._firstTimeEntry)
		{
			GlobalInGameData._firstTimePLay = false;
		}
    }

    protected override void OnScreenActivatedInherited()
    {

    }

    protected override void OnScreenDeactivatedInherited()
    {
    }

    protected override void OnUpdateInherited()
    {
    }

    protected override void OnLocationChangeInherited( string[] info )
    {
		// we have locked the screen, so look up what's cool
		
		LookUpInitialData();	// look up initial values, for commiting or resetting
		LookUpLockedData();	// look up what's locked and unlocked
		
		SetItemGuiElements();	// set the GUI elements to their current object id setting

    }
	
	private void OnScreenLeave()
	{
		bool anyChanged = false; // just to allow us to track whether a new character was stored, and therefore whether to log this in MarketingTracking
		
		// set objects to unlocked elements, so we're not stuck if we save locked objects
		if(_headLocked[_pHeadCentreIndex])
		{
			_pHeadCentreIndex = GetListIndexOfCharacterId(_charInitialHead);
		}
		// GetCharacterIdOfListIndex reads the head list. Torso and legs hold the same ids in the
		// same order, because they are built, swapped and weeded identically.
		anyChanged = _charInitialHead != GetCharacterIdOfListIndex(_pHeadCentreIndex);
		
		if(_torsoLocked[_pTorsoCentreIndex])
		{
			_pTorsoCentreIndex = GetListIndexOfCharacterId(_charInitialTorso);
		}
		anyChanged |= _charInitialTorso != GetCharacterIdOfListIndex(_pTorsoCentreIndex);
		
		if(_legsLocked[_pLegsCentreIndex])
		{
			_pLegsCentreIndex = GetListIndexOfCharacterId(_charInitialLegs);
		}
		anyChanged |= _charInitialLegs != GetCharacterIdOfListIndex(_pLegsCentreIndex);		
		
		// push marketing tracking information
		if(anyChanged && Facades<StatisticsFacade>.Instance != null)
		{
			Facades<StatisticsFacade>.Instance.modifyStat("game", "characterChanged", 1.0f );
			Facades<TrackingFacade>.Instance.LogCustomMetric("head");
			Facades<TrackingFacade>.Instance.LogCustomMetric("torso");
			Facades<TrackingFacade>.Instance.LogCustomMetric("legs");
		}

		
		// save the shop data - which will be the character data, since it opens in the shop
		SaveCharacterShopData();
		
	}
	
	private void SaveCharacterShopData()
	{
		// Selections are written into game data before the saves below.
		SetDataForCurrentSelections(); // for the current selections - save their new values to the game data
		// now ask for a save
		if(_gameData != null)
		{
			_gameData.Save("money");
			_gameData.Save("shopItems");
			_gameData.Save("character");
		}
	}
	
	private void OnCycleLeftHead()
	{
		--_pHeadCentreIndex;
		SetItemGuiElements(true,false,false);
	}
	
	private void OnCycleRightHead()
	{
		++_pHeadCentreIndex;
		SetItemGuiElements(true,false,false);
	}
	
	private void OnCycleLeftTorso()
	{
		--_pTorsoCentreIndex;
		SetItemGuiElements(false,true,false);
	}
	
	private void OnCycleRightTorso()
	{
		++_pTorsoCentreIndex;
		SetItemGuiElements(false,true,false);
	}
	
	private void OnCycleLeftLegs()
	{
		--_pLegsCentreIndex;
		SetItemGuiElements(false,false,true);
	}
	
	private void OnCycleRightLegs()
	{
		++_pLegsCentreIndex;
		SetItemGuiElements(false,false,true);
	}
	
	private void OnReset()
	{
		_pHeadCentreIndex = GetListIndexOfCharacterId(_charInitialHead);
		_pTorsoCentreIndex = GetListIndexOfCharacterId(_charInitialTorso);
		_pLegsCentreIndex = GetListIndexOfCharacterId(_charInitialLegs);
		SetItemGuiElements(true,true,true); // reset
	}
	
	
	private void OnRandom()
	{
		int pStartChar = _pHeadCentreIndex;
		// Random.Range with int bounds excludes the top, so this picks 0 to _charIdMax. If that
		// part is locked it steps forward up to 17 times, wrapping through the setter. If every
		// part is locked it ends on a locked one, which OnScreenLeave reverts.
		_pHeadCentreIndex = Random.Range(0, _charIdMax + 1);
		for(int i = 1; _headLocked[_pHeadCentreIndex] && i <= 17 ; ++i)
		{
			++_pHeadCentreIndex;
			// doesn't really matter if we go past intended max, as we will just sort it... 
		}
		// List indices are compared, so only parts that moved are redrawn.
		bool headHasChanged = pStartChar != _pHeadCentreIndex;
		
		pStartChar = _pTorsoCentreIndex;
		_pTorsoCentreIndex = Random.Range(0, _charIdMax + 1);
		for(int i = 1; _torsoLocked[_pTorsoCentreIndex] && i <= 17 ; ++i)
		{
			++_pTorsoCentreIndex;
			// doesn't really matter if we go past intended max, as we will just sort it... 
		}
		bool torsoHasChanged = pStartChar != _pTorsoCentreIndex;
		
		pStartChar = _pLegsCentreIndex;
		_pLegsCentreIndex = Random.Range(0, _charIdMax + 1);
		for(int i = 1; _legsLocked[_pLegsCentreIndex] && i <= 17 ; ++i)
		{
			++_pLegsCentreIndex;
			// doesn't really matter if we go past intended max, as we will just sort it... 
		}
		bool legsHaveChanged = pStartChar != _pLegsCentreIndex;
		
		// refresh gui with new chars
		SetItemGuiElements(headHasChanged,torsoHasChanged,legsHaveChanged);
		
	}
	
	
	private void LookUpInitialData()
	{
		
		if(_gameData == null)
		{
			// can't do this...
			return;
		}
		
		int idHolder = 0;
	
		// head
		_pHeadCentreIndex = 0;
		if(_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.CHAR_DATA_FIRST, ref GlobalDefines._globalDummyValue))
		{
			// The saved value is a character name. An id missing from the list maps to index 0.
			idHolder = GlobalDefines.NameId(GlobalDefines._globalDummyValue.String); // Sonic is default
			_pHeadCentreIndex = GetListIndexOfCharacterId(idHolder);
		}
			
		// torso
		_pTorsoCentreIndex = 0;
		if(_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.TORSO, ref GlobalDefines._globalDummyValue))
		{
			idHolder = GlobalDefines.NameId(GlobalDefines._globalDummyValue.String); // Sonic is default
			_pTorsoCentreIndex = GetListIndexOfCharacterId(idHolder);
		}
			
		// legs
		_pLegsCentreIndex = 0;
		if(_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.LEGS, ref GlobalDefines._globalDummyValue))
		{
			idHolder = GlobalDefines.NameId(GlobalDefines._globalDummyValue.String); // Sonic is default
			_pLegsCentreIndex = GetListIndexOfCharacterId(idHolder);
		}
		
		// each, so we can save the data if we leave the screen with locked selections
		_charInitialHead = 0;
		if(_imagesHead[_pHeadCentreIndex] != null)
		{
			_charInitialHead = _imagesHead[_pHeadCentreIndex]._actualCharId;
		}
		
		_charInitialTorso = 0;
		if(_imagesTorso[_pTorsoCentreIndex] != null)
		{
			_charInitialTorso = _imagesTorso[_pTorsoCentreIndex]._actualCharId;
		}
		
		_charInitialLegs = 0;
		if(_imagesLegs[_pLegsCentreIndex] != null)
		{
			_charInitialLegs = _imagesLegs[_pLegsCentreIndex]._actualCharId;
		}
			
	}
	
	
	private void LookUpLockedData()
	{
		// Shared out-value: 1 means the item is owned, anything else counts as locked.
		int shopSaveDataSet = 0; // holder for .ManageShopItem call
		
		if(_gameData == null)
		{
			// can't lookup shop data
			return;
		}
		
		// character gui list holders	-- head
		foreach(ImageData imgData in _imagesHead)
		{
			if(imgData == null)
			{
				// no character in this slot
				continue;
			}
			else
			{
				// check status, store in locked status lists
				_gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.HEAD, (GlobalDefines.CHARACTERS)imgData._actualCharId, true, false, ref shopSaveDataSet);
				// The lock is stored at the id's list index, not the foreach position. A missing
				// id lands on index 0.
				_headLocked[GetListIndexOfCharacterId(imgData._actualCharId)] = shopSaveDataSet != 1;
			}
		}
		
		// character gui list holders	-- torso
		foreach(ImageData imgData in _imagesTorso)
		{
			if(imgData == null)
			{
				// no character in this slot
				continue;
			}
			else
			{
				// check status, store in locked status lists
				_gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.TORSO, (GlobalDefines.CHARACTERS)imgData._actualCharId, true, false, ref shopSaveDataSet);
				_torsoLocked[GetListIndexOfCharacterId(imgData._actualCharId)] = shopSaveDataSet != 1;
			}
		}
		
		// character gui list holders	-- legs
		foreach(ImageData imgData in _imagesLegs)
		{
			if(imgData == null)
			{
				// no character in this slot
				continue;
			}
			else
			{
				// check status, store in locked status lists
				_gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.LEG, (GlobalDefines.CHARACTERS)imgData._actualCharId, true, false, ref shopSaveDataSet);
				_legsLocked[GetListIndexOfCharacterId(imgData._actualCharId)] = shopSaveDataSet != 1;
			}
		}
		
	}
	
	// will set data for head, torso, leg 
	// current selected objects
	private void SetDataForCurrentSelections(bool head = true, bool torso = true, bool legs = true)
	{
		if(_gameData == null)
		{
			// won't send data without a data handler!
			// shouldn't do this really.
			return;
		}
		
		if(head && _imagesHead[_pHeadCentreIndex] != null)
		{
			GlobalDefines._globalDummyValue.setText(GlobalDefines.NameString( _imagesHead[_pHeadCentreIndex]._actualCharId));
			_gameData.ManageGameData(true, GameDataFacade.DATA_PARAM.CHAR_DATA_FIRST, ref GlobalDefines._globalDummyValue);	// Sonic is Default...
		}
		
		if(torso && _imagesTorso[_pTorsoCentreIndex] != null)
		{
			GlobalDefines._globalDummyValue.setText(GlobalDefines.NameString( _imagesTorso[_pTorsoCentreIndex]._actualCharId));
			_gameData.ManageGameData(true, GameDataFacade.DATA_PARAM.TORSO, ref GlobalDefines._globalDummyValue);	// Sonic is Default...
		}
		
		if(legs && _imagesLegs[_pLegsCentreIndex] != null)
		{
			GlobalDefines._globalDummyValue.setText(GlobalDefines.NameString( _imagesLegs[_pLegsCentreIndex]._actualCharId));
			_gameData.ManageGameData(true, GameDataFacade.DATA_PARAM.LEGS, ref GlobalDefines._globalDummyValue);	// Sonic is Default...
		}
		
	}
	
	
	// get rid of player characters to be weeded out of the character list...
	// this will disable & hide predefined gui objects associated with characters in the character selection 
	// 		for the given player characters that don't match the user's character
	private void WeedOutUnusedPlayerCharacters()
	{
		// Runs backwards so RemoveAt does not shift entries not yet visited.
		for(int i=_imagesHead.Count-1; i >= 0; --i)
		{
			// Only player start characters other than the current player character are removed.
			if(!GlobalDefines.IsPlayerStartCharacter(_imagesHead[i]._actualCharId))
			{
				// skip not player start characters
				continue;
			}
			if(_imagesHead[i]._actualCharId == (int)GlobalInGameData._pVariablePlayerCharacter)
			{
				// skip player's character (we need to show that)
				continue;
			}
			
			// hide and disable the weeded out character - so it loses gui
			if(_imagesHead[i]._guiObj != null)
			{
				_imagesHead[i]._guiObj.visible = false;
				_imagesHead[i]._guiObj.active = false;
			}
			if(_imagesHeadLeft[i]._guiObj != null)
			{
				_imagesHeadLeft[i]._guiObj.visible = false;
				_imagesHeadLeft[i]._guiObj.active = false;
			}
			if(_imagesHeadRight[i]._guiObj != null)
			{
				_imagesHeadRight[i]._guiObj.visible = false;
				_imagesHeadRight[i]._guiObj.active = false;
			}
			if(_imagesTorso[i]._guiObj != null)
			{
				_imagesTorso[i]._guiObj.visible = false;
				_imagesTorso[i]._guiObj.active = false;
			}
			if(_imagesTorsoLeft[i]._guiObj != null)
			{
				_imagesTorsoLeft[i]._guiObj.visible = false;
				_imagesTorsoLeft[i]._guiObj.active = false;
			}
			if(_imagesTorsoRight[i]._guiObj != null)
			{
				_imagesTorsoRight[i]._guiObj.visible = false;
				_imagesTorsoRight[i]._guiObj.active = false;
			}
			if(_imagesLegs[i]._guiObj != null)
			{
				_imagesLegs[i]._guiObj.visible = false;
				_imagesLegs[i]._guiObj.active = false;
			}
			if(_imagesLegsLeft[i]._guiObj != null)
			{
				_imagesLegsLeft[i]._guiObj.visible = false;
				_imagesLegsLeft[i]._guiObj.active = false;
			}
			if(_imagesLegsRight[i]._guiObj != null)
			{
				_imagesLegsRight[i]._guiObj.visible = false;
				_imagesLegsRight[i]._guiObj.active = false;
			}
			
			// remove the child gui object, so it can't even be tried to be accessed...
			_imagesHead.RemoveAt(i);
			_imagesHead_Ed.RemoveAt(i);
			_imagesHeadLeft.RemoveAt(i);
			_imagesHeadLeft_Ed.RemoveAt(i);
			_imagesHeadRight.RemoveAt(i);
			_imagesHeadRight_Ed.RemoveAt(i);
			_imagesTorso.RemoveAt(i);
			_imagesTorso_Ed.RemoveAt(i);
			_imagesTorsoLeft.RemoveAt(i);
			_imagesTorsoLeft_Ed.RemoveAt(i);
			_imagesTorsoRight.RemoveAt(i);
			_imagesTorsoRight_Ed.RemoveAt(i);
			_imagesLegs.RemoveAt(i);
			_imagesLegs_Ed.RemoveAt(i);
			_imagesLegsLeft.RemoveAt(i);
			_imagesLegsLeft_Ed.RemoveAt(i);
			_imagesLegsRight.RemoveAt(i);
			_imagesLegsRight_Ed.RemoveAt(i);
			// remove corresponding locked/unlocked lists
			_headLocked.RemoveAt(i);
			_torsoLocked.RemoveAt(i);
			_legsLocked.RemoveAt(i);
		}
		
		// With 17 entries and 2 removed, the max index becomes 14.
		_charIdMax = _imagesHead.Count-1;
	}
	
	
	/// <summary>
	/// Searches by id because list order differs from ids after the swap and weeding. Returns 0,
	/// not -1, when the id is absent.
	/// </summary>
	private int GetListIndexOfCharacterId(int charId)
	{
		int index = -1;
		foreach(ImageData imgData in _imagesHead)
		{
			++index;
			if(imgData == null)
			{
				continue;
			}
			else if(imgData._actualCharId == charId)
			{
				return index;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Out-of-range or empty slots give id 0.
	/// </summary>
	private int GetCharacterIdOfListIndex(int listIndex)
	{
		if( listIndex < _imagesHead.Count && _imagesHead[listIndex] != null)
		{
			return _imagesHead[listIndex]._actualCharId;
		}
		else
		{
			return 0;
		}
	}
	
	private void SetItemGuiElements(bool head = true, bool torso = true, bool legs = true)
	{
		// head
		if(head)
		{
			// A size mismatch is only logged. The loop still indexes the side lists by the head
			// count.
			if(_imagesHead.Count != _imagesHeadLeft.Count || _imagesHead.Count != _imagesHeadRight.Count)
			{
				Debug.LogError("ScreenCOntrollerShopCharacter::SetItemGuiElements - mismatch in head images, fix this in the screen controller script for the screen... prepare for access errors");
			}
	
			int imgCount = _imagesHead.Count;
			for(int i=0; i < imgCount; ++i)
			{
				if(_imagesHead[i]._guiObj != null)
				{
					_imagesHead[i]._guiObj.visible = (i == _pHeadCentreIndex);
					_imagesHead[i]._guiObj.active = (i == _pHeadCentreIndex);
				}
				if(_imagesHeadLeft[i]._guiObj != null)
				{
					_imagesHeadLeft[i]._guiObj.visible = (i == _pHeadLeftIndex);
					_imagesHeadLeft[i]._guiObj.active = (i == _pHeadLeftIndex);
				}
				if(_imagesHeadRight[i]._guiObj != null)
				{
					_imagesHeadRight[i]._guiObj.visible = (i == _pHeadRightIndex);
					_imagesHeadRight[i]._guiObj.active = (i == _pHeadRightIndex);
				}
			}
					
			// Locked icons follow the neighbour indices, so the side lists must line up with the
			// lock list.
			if(_lockedIconHead != null)
			{	// hot chars by index, not actual id -- so relies on StartUp images list being linear (no nulls in the list for unused chars)
				_lockedIconHead.visible = _headLocked[_pHeadCentreIndex];
				_lockedIconHead.active = _headLocked[_pHeadCentreIndex];
			}
			if(_lockedIconHeadLeft != null)
			{	// hot chars by index, not actual id -- so relies on StartUp images list being linear (no nulls in the list for unused chars)
				_lockedIconHeadLeft.visible = _headLocked[_pHeadLeftIndex];
				_lockedIconHeadLeft.active = _headLocked[_pHeadLeftIndex];
			}
			if(_lockedIconHeadRight != null)
			{	// hot chars by index, not actual id -- so relies on StartUp images list being linear (no nulls in the list for unused chars)
				_lockedIconHeadRight.visible = _headLocked[_pHeadRightIndex];
				_lockedIconHeadRight.active = _headLocked[_pHeadRightIndex];
			}
		}

		// torso
		if(torso)
		{
			if(_imagesTorso.Count != _imagesTorsoLeft.Count || _imagesTorso.Count != _imagesTorsoRight.Count)
			{
				Debug.LogError("ScreenCOntrollerShopCharacter::SetItemGuiElements - mismatch in torso images, fix this in the screen controller script for the screen... prepare for access errors");
			}
	
			// turn on/off all non-centre objects
			int imgCount = _imagesTorso.Count;
			for(int i=0; i < imgCount; ++i)
			{
				// Torso and legs set only visibility, while head sets active as well.
				if(_imagesTorso[i]._guiObj != null)
				{
					_imagesTorso[i]._guiObj.visible = (i == _pTorsoCentreIndex);
				}
				if(_imagesTorsoLeft[i]._guiObj != null)
				{
					_imagesTorsoLeft[i]._guiObj.visible = (i == _pTorsoLeftIndex);
				}
				if(_imagesTorsoRight[i]._guiObj != null)
				{
					_imagesTorsoRight[i]._guiObj.visible = (i == _pTorsoRightIndex);
				}
			}
		
			if(_lockedIconTorso != null)
			{
				_lockedIconTorso.visible = _torsoLocked[_pTorsoCentreIndex];
			}
			if(_lockedIconTorsoLeft != null)
			{
				_lockedIconTorsoLeft.visible = _torsoLocked[_pTorsoLeftIndex];
			}
			if(_lockedIconTorsoRight != null)
			{
				_lockedIconTorsoRight.visible = _torsoLocked[_pTorsoRightIndex];
			}
		}
		
		// legs
		if(legs)
		{
			if(_imagesLegs.Count != _imagesLegsLeft.Count || _imagesLegs.Count != _imagesLegsRight.Count)
			{
				Debug.LogError("ScreenCOntrollerShopCharacter::SetItemGuiElements - mismatch in legs images, fix this in the screen controller script for the screen... prepare for access errors");
			}
			
			// turn on this object, but turn off all non-centre objects
			int imgCount = _imagesLegs.Count;
			for(int i=0; i < imgCount; ++i)
			{
				if(_imagesLegs[i]._guiObj != null)
				{
					_imagesLegs[i]._guiObj.visible = (i == _pLegsCentreIndex);
				}
				if(_imagesLegsLeft[i]._guiObj != null)
				{
					_imagesLegsLeft[i]._guiObj.visible = (i == _pLegsLeftIndex);
				}
				if(_imagesLegsRight[i]._guiObj != null)
				{
					_imagesLegsRight[i]._guiObj.visible = (i == _pLegsRightIndex);
				}
			}
		
			if(_lockedIconLegs != null)
			{
				_lockedIconLegs.visible = _legsLocked[_pLegsCentreIndex];
			}
			if(_lockedIconLegsLeft != null)
			{
				_lockedIconLegsLeft.visible = _legsLocked[_pLegsLeftIndex];
			}
			if(_lockedIconLegsRight != null)
			{
				_lockedIconLegsRight.visible = _legsLocked[_pLegsRightIndex];
			}
		}
	}
	
	private void FindGuiObjects()
	{
		// specific controler objs for this screen
		if(_lockedIconHead == null)
			FindSingleGuiObject(ref _lockedIconHead_Ed, ref _lockedIconHead);
		if(_lockedIconHeadLeft == null)
			FindSingleGuiObject(ref _lockedIconHeadLeft_Ed, ref _lockedIconHeadLeft);
		if(_lockedIconHeadRight == null)
			FindSingleGuiObject(ref _lockedIconHeadRight_Ed, ref _lockedIconHeadRight);
		
		if(_lockedIconTorso == null)
			FindSingleGuiObject(ref _lockedIconTorso_Ed, ref _lockedIconTorso);
		if(_lockedIconTorsoLeft == null)
			FindSingleGuiObject(ref _lockedIconTorsoLeft_Ed, ref _lockedIconTorsoLeft);
		if(_lockedIconTorsoRight == null)
			FindSingleGuiObject(ref _lockedIconTorsoRight_Ed, ref _lockedIconTorsoRight);
		
		if(_lockedIconLegs == null)
			FindSingleGuiObject(ref _lockedIconLegs_Ed, ref _lockedIconLegs);
		if(_lockedIconLegsLeft == null)
			FindSingleGuiObject(ref _lockedIconLegsLeft_Ed, ref _lockedIconLegsLeft);
		if(_lockedIconLegsRight == null)
			FindSingleGuiObject(ref _lockedIconLegsRight_Ed, ref _lockedIconLegsRight);
		
		if(_studsLabel == null)
			FindSingleGuiObject(ref _studsLabel_Ed, ref _studsLabel);
		
		// characters 
		int listCount = _imagesHead_Ed.Count;
		
		// head
		for(int i=0; i<listCount ; ++i)
		{
			_imagesHead.Insert(i, new ScreenController.ImageData());
			
			if(_imagesHead_Ed[i] != null)
			{
				_dummyPasser_Ed = _imagesHead_Ed[i];
				// Scratch fields are used because list elements can't be passed by ref.
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_imagesHead[i]._guiObj = _dummyPasser;
			}
			
			_imagesHead[i]._actualCharId = i;
		}
		// headleft
		listCount = _imagesHeadLeft_Ed.Count;
		for(int i=0; i < listCount ; ++i)
		{
			_imagesHeadLeft.Insert(i, new ScreenController.ImageData());
			
			if(_imagesHeadLeft_Ed[i] != null)
			{
				_dummyPasser_Ed = _imagesHeadLeft_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_imagesHeadLeft[i]._guiObj = _dummyPasser;
			}
			
			_imagesHeadLeft[i]._actualCharId = i;
		}
		// headright
		listCount = _imagesHeadRight_Ed.Count;
		for(int i=0; i < listCount ; ++i)
		{
			_imagesHeadRight.Insert(i, new ScreenController.ImageData());
			
			if(_imagesHeadRight_Ed[i] != null)
			{
				_dummyPasser_Ed = _imagesHeadRight_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_imagesHeadRight[i]._guiObj = _dummyPasser;
			}
			
			_imagesHeadRight[i]._actualCharId = i;
		}
		
		// torso
		listCount = _imagesTorso_Ed.Count;
		for(int i=0; i < listCount ; ++i)
		{
			_imagesTorso.Insert(i, new ScreenController.ImageData());
			
			if(_imagesTorso_Ed[i] != null)
			{
				_dummyPasser_Ed = _imagesTorso_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_imagesTorso[i]._guiObj = _dummyPasser;
			}
			
			_imagesTorso[i]._actualCharId = i;
		}
		// torsoleft
		listCount = _imagesTorsoLeft_Ed.Count;
		for(int i=0; i < listCount ; ++i)
		{
			_imagesTorsoLeft.Insert(i, new ScreenController.ImageData());
			
			if(_imagesTorsoLeft_Ed[i] != null)
			{
				_dummyPasser_Ed = _imagesTorsoLeft_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_imagesTorsoLeft[i]._guiObj = _dummyPasser;
			}
			
			_imagesTorsoLeft[i]._actualCharId = i;
		}
		// torsoright
		listCount = _imagesTorsoRight_Ed.Count;
		for(int i=0; i < listCount ; ++i)
		{
			_imagesTorsoRight.Insert(i, new ScreenController.ImageData());
			
			if(_imagesTorsoRight_Ed[i] != null)
			{
				_dummyPasser_Ed = _imagesTorsoRight_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_imagesTorsoRight[i]._guiObj = _dummyPasser;
			}
			
			_imagesTorsoRight[i]._actualCharId = i;
		}
		
		// legs
		listCount = _imagesLegs_Ed.Count;
		for(int i=0; i < listCount ; ++i)
		{
			_imagesLegs.Insert(i, new ScreenController.ImageData());
			
			if(_imagesLegs_Ed[i] != null)
			{
				_dummyPasser_Ed = _imagesLegs_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_imagesLegs[i]._guiObj = _dummyPasser;
			}
			
			_imagesLegs[i]._actualCharId = i;
		}
		// legsleft
		listCount = _imagesLegsLeft_Ed.Count;
		for(int i=0; i < listCount ; ++i)
		{
			_imagesLegsLeft.Insert(i, new ScreenController.ImageData());
			
			if(_imagesLegsLeft_Ed[i] != null)
			{
				_dummyPasser_Ed = _imagesLegsLeft_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_imagesLegsLeft[i]._guiObj = _dummyPasser;
			}
			
			_imagesLegsLeft[i]._actualCharId = i;
		}
		// legsright
		listCount = _imagesLegsRight_Ed.Count;
		for(int i=0; i < listCount ; ++i)
		{
			_imagesLegsRight.Insert(i, new ScreenController.ImageData());
			
			if(_imagesLegsRight_Ed[i] != null)
			{
				_dummyPasser_Ed = _imagesLegsRight_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_imagesLegsRight[i]._guiObj = _dummyPasser;
			}
			
			_imagesLegsRight[i]._actualCharId = i;
		}
		
		// swap objects in the lists for amy and tails to do character/list ID 1 and 9 (so they show in the right order)
		ImageData swapTemp;
		// Swapping entries 1 and 9 changes display order while each entry keeps its _actualCharId.
		// Every list needs at least 10 entries.
		swapTemp = _imagesHead[1];
		_imagesHead[1] = _imagesHead[9];
		_imagesHead[9] = swapTemp;
		swapTemp = _imagesHeadLeft[1];
		_imagesHeadLeft[1] = _imagesHeadLeft[9];
		_imagesHeadLeft[9] = swapTemp;
		swapTemp = _imagesHeadRight[1];
		_imagesHeadRight[1] = _imagesHeadRight[9];
		_imagesHeadRight[9] = swapTemp;
		
		swapTemp = _imagesTorso[1];
		_imagesTorso[1] = _imagesTorso[9];
		_imagesTorso[9] = swapTemp;
		swapTemp = _imagesTorsoLeft[1];
		_imagesTorsoLeft[1] = _imagesTorsoLeft[9];
		_imagesTorsoLeft[9] = swapTemp;
		swapTemp = _imagesTorsoRight[1];
		_imagesTorsoRight[1] = _imagesTorsoRight[9];
		_imagesTorsoRight[9] = swapTemp;
		
		swapTemp = _imagesLegs[1];
		_imagesLegs[1] = _imagesLegs[9];
		_imagesLegs[9] = swapTemp;
		swapTemp = _imagesLegsLeft[1];
		_imagesLegsLeft[1] = _imagesLegsLeft[9];
		_imagesLegsLeft[9] = swapTemp;
		swapTemp = _imagesLegsRight[1];
		_imagesLegsRight[1] = _imagesLegsRight[9];
		_imagesLegsRight[9] = swapTemp;
		
		// now weed out unwanted characters, those that are the same character type
		WeedOutUnusedPlayerCharacters();
		
	}

	
	// button releases
    private void OnButtonReleaseDone()
    {
		
		// Leaving runs first so the selection is saved before navigating.
		OnScreenLeave(); // do end of screen stuff
		
        SoundManager.Instance.PlayOneShot3DSound( "Menu_Select_02", Vector3.zero );
        
		// (first time in the game - will redirect back to speed or shop screen)
		if(GlobalInGameData._firstTimePLay && GlobalInGameData._firstTimeEntry)
		{
			Facades<FlowFacade>.Instance.FollowLink( "SpeedorShop" );
		}
		else
		{
			Facades<FlowFacade>.Instance.FollowLink( "ShopFront" );
		}
    }
	
    private void OnBackButtonRelease()
    {
		OnScreenLeave(); // do end of screen stuff
		
		if(GlobalInGameData._firstTimePLay && GlobalInGameData._firstTimeEntry)
		{
			Facades<FlowFacade>.Instance.FollowLink( "Intro" );
		}
		else
		{
        	Facades<FlowFacade>.Instance.FollowLink( "ShopFront" );
		}
    }
	
}
