/*
 * Runs the speedor shop carousel: one centre speedor flanked by faded neighbours, cycling left and
 * right with wrap-around, with buy and equip actions for the centre one. At initialisation,
 * FindGuiObjects builds three parallel ImageData lists (centre, left, right) from the editor
 * lists, swaps entries 1 and 9, then weeds out start characters. As a result a list index and a
 * character id differ, and they must be converted with GetCharacterIdOfListIndex and
 * GetListIndexOfCharacterId. Each location change or cycle reloads the centre speedor's data from
 * _gameData into the _current fields, and SetSpeedorGuiElements redraws everything from those
 * fields. Buying and equipping write back through _gameData and then save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ScreenControllerShopSpeedorz : ScreenController
{
	/// <summary>
	/// Highest list index used for wrap-around. OnInitialiseInherited replaces this value, and the
	/// weed-out at the end of FindGuiObjects then sets it to the last index of _speedorImages.
	/// </summary>
	private int _charIdMax = 16;
	
	// Layout Values
	private const float _cAlphaUsable = 1.0f;
	/// <summary>
	/// Alpha for the centre speedor when it is not owned; owned ones use _cAlphaUsable.
	/// </summary>
	private const float _cAlphaUnUsable = 0.65f;
	/// <summary>
	/// Alpha shared by both side images and both side lock icons.
	/// </summary>
	private const float _cAlphaOnSide = 0.45f;
	
	#region Menu Buttons

	// GUI Ed Objects
	public GUIEd_Object _buyButton_Ed;
	public GUIEd_Object _equipButton_Ed;
	public GUIEd_Object _doneButton_Ed;
	public GUIEd_Object _lockedButton_Ed;
	public GUIEd_Object _equippedButton_Ed;
	public GUIEd_Object _needStudsButton_Ed;
	
	#endregion

	public GUIEd_Object _lockedIcon_Ed;
	public GUIEd_Object _lockedIconLeft_Ed;
	public GUIEd_Object _lockedIconRight_Ed;

	public GUIEd_Object _studsLabel_Ed;
	public GUIEd_Object _spaceCentre_Ed;
	public GUIEd_Object _spaceLeft_Ed;
	public GUIEd_Object _spaceRight_Ed;
	public GUIEd_Object _speedorName_Ed;
	public GUIEd_Object _speedorPrice_Ed;

	/// <summary>
	/// Entries are removed from these editor lists at start-up together with their ImageData
	/// entries, so each stays aligned by index with _speedorImages and its side lists.
	/// </summary>
	public List<GUIEd_Object> _speedorImages_Ed;
	public List<GUIEd_Object> _speedorImagesRight_Ed;
	public List<GUIEd_Object> _speedorImagesLeft_Ed;

	/// <summary>
	/// Speed and handling bar segments; OnInitialiseInherited sizes the runtime arrays to match
	/// these.
	/// </summary>
	public GUIEd_Object[] _speedBlocks_Ed;
	public GUIEd_Object[] _handleBlocks_Ed;

	// Current Speedor Variables
	private int _numSpeedBlocks;
	/// <summary>
	/// Bar segment counts, taken from the runtime arrays after they have been sized.
	/// </summary>
	private int _numHandleBlocks;
	private int _charInitial;
	private int _currentCharacter;
	private int _currentPriceValue;
	private bool _currentLocked;
	private bool _currentLeftLocked;
	private bool _currentRightLocked;
	private bool _currentOwned;
	private bool _currentEquiped;
	private bool _currentAffordable;
	private float _currentSpeed;
	private float _currentHandle;
	private string _currentName;
	private string[] buttonPromptArray;

	// GUI Objects
	#region Menu Buttons
	private GUIObject _buyButton;
	private GUIObject _equipButton;
	private GUIObject _doneButton;
	private GUIObject _lockedButton;
	private GUIObject _equippedButton;
	private GUIObject _needStudsButton;
	#endregion

	private GUIObject _lockedIcon;
	private GUIObject _lockedIconLeft;
	private GUIObject _lockedIconRight;

	private GUIObject _studsLabel;
	private GUIObject _spaceCentre;
	private GUIObject _spaceLeft;
	private GUIObject _spaceRight;
	private GUIObject _speedorName;
	private GUIObject _speedorPrice;

	private GUIObject[] _speedBlocks;
	private GUIObject[] _handleBlocks;

	// Dummy for passing
	private GUIObject _dummyPasser;
	/// <summary>
	/// Go-betweens for FindSingleGuiObject, which takes ref arguments; a List element cannot be
	/// passed by ref, so each list entry is routed through these fields.
	/// </summary>
	private GUIEd_Object _dummyPasser_Ed;
	
	// Lists for the images
	private List<ImageData> _speedorImages = new List<ImageData>(17);
	/// <summary>
	/// Parallel lists in which one index refers to the same speedor in centre, left and right.
	/// _actualCharId keeps the character id the entry had before the swap and weed-out in
	/// FindGuiObjects.
	/// </summary>
	private List<ImageData> _speedorImagesLeft = new List<ImageData>(17);
	private List<ImageData> _speedorImagesRight = new List<ImageData>(17);
	
	// Helper Properties
	private int _pCharCentreIndex { 
		get{ return _currentCharacter; }
		set {
			_currentCharacter = value;
			
			if (_currentCharacter < 0)
			{
				_currentCharacter = _charIdMax;
			}
			
			if (_currentCharacter > _charIdMax)
			{
				_currentCharacter = 0;
			}
		}
	}
	
	/// <summary>
	/// Left neighbour of the centre, with the same wrap. For example, with _charIdMax 12, centre 0
	/// gives left 12, and centre 12 gives right 0.
	/// </summary>
	private int _pCharLeftIndex { 
		get{ 
			int dummyVal = _pCharCentreIndex - 1;
			if (dummyVal < 0) {	dummyVal = _charIdMax; }
			if (dummyVal > _charIdMax) {dummyVal = 0; }
			return dummyVal;
	    }
	}
	
	/// <summary>
	/// Right neighbour: centre + 1, wrapping to 0 past _charIdMax.
	/// </summary>
	private int _pCharRightIndex { 
		get{ 
			int dummyVal = _pCharCentreIndex + 1;
			if (dummyVal < 0) {	dummyVal = _charIdMax; }
			if (dummyVal > _charIdMax) {dummyVal = 0; }
			return dummyVal;
	    }
	}
	
	// Helper Methods
	private bool _pCanBuyCurrent { get { return (!_currentLocked & !_currentOwned && _currentAffordable); } }
	
	/// <summary>
	/// Together with _pCanBuyCurrent above, this decides the Buy and Equip buttons. Buying needs
	/// the speedor to be unlocked, unowned and affordable; equipping needs it to be unlocked, owned
	/// and not already equipped.
	/// </summary>
	private bool _pCanEquipCurrent { get{ return (!_currentLocked && _currentOwned && !_currentEquiped); } }
	
	#region Unity Callbacks
	protected override void OnInitialiseInherited()
	{
		// Just check the speed and handling images are right for now
		if (_speedBlocks == null || (_speedBlocks.Length != _speedBlocks_Ed.Length))
		{
			// The arrays are reallocated only when their size no longer matches the editor arrays,
			// because FindGuiObjects fills them index by index.
			_speedBlocks = new GUIObject[_speedBlocks_Ed.Length];
		}
		
		if (_handleBlocks == null || (_handleBlocks.Length != _handleBlocks_Ed.Length))
		{
			_handleBlocks = new GUIObject[_handleBlocks_Ed.Length];
		}
		
		// Set before FindGuiObjects, which finishes by setting this to the last list index left
		// after the weed-out.
		_charIdMax = _speedorImages_Ed.Count;
		FindGuiObjects();
		
		_numSpeedBlocks = _speedBlocks.Length;
		_numHandleBlocks = _handleBlocks.Length;
		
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
	#endregion

	/// <summary>
	/// The order matters: the initial speedor sets the centre index, the data lookup reads from
	/// that index, and the GUI is drawn from the fields the lookup fills.
	/// </summary>
	protected override void OnLocationChangeInherited(string[] info)
	{
		// If you made it here without visiting the level select screen, ensure we save and load...
		if (_gameData != null  &&  !GlobalInGameData._hasLoadedAchis)
		{
			// Transfers the loaded stat data when the level select screen was skipped; the flag
			// stops this from repeating on later visits.
			GlobalInGameData._hasLoadedAchis = true;
			_gameData.TransferLoadedStatData();
			
		}
		
		LookUpInitialSpeedor();
		LookUpDataForCurrentSpeedor();
		SetSpeedorGuiElements();
	}

	#region Button Callbacks
	/// <summary>
	/// Goes to the character shop only while both first-play flags are set. The front shop clears
	/// _firstTimeEntry on activation, so once it has been shown, this returns to the front shop
	/// unless the flag is set again.
	/// </summary>
	private void OnScreenLeave()
	{
		if (GlobalInGameData._firstTimePLay && GlobalInGameData._firstTimeEntry)
		{
			// Head Back to the Character Shop
			Facades<FlowFacade>.Instance.FollowLink("CharacterShop");
		}
		else
		{
			// Head Back to the Front Shop
			Facades<FlowFacade>.Instance.FollowLink("ShopFront");
		}
	}
	
	private void OnBackButton()
	{
		SoundManager.Instance.PlayOneShot3DSound("Menu_Back_02", Vector3.zero);
		OnScreenLeave();
	}
	
	/// <summary>
	/// Persists the money, shopItems and character sections. It runs after every buy and every
	/// equip, so the stud deduction and the ownership or equip write are saved together.
	/// </summary>
	private void SaveSpeedorShopData()
	{
		if (_gameData != null)
		{
			_gameData.Save("money");
			_gameData.Save("shopItems");
			_gameData.Save("character");
		}
	}
	
	/// <summary>
	/// Steps the centre one place left, wrapping through the _pCharCentreIndex setter, then reloads
	/// the data and redraws.
	/// </summary>
	private void OnCycleValuesLeft()
	{
		_pCharCentreIndex --;
		LookUpDataForCurrentSpeedor();
		SetSpeedorGuiElements();
	}
	
	private void OnCycleValuesRight()
	{
		_pCharCentreIndex ++;
		LookUpDataForCurrentSpeedor();
		SetSpeedorGuiElements();
	}

	/// <summary>
	/// _currentOwned is set before SetDataForCurrentSpeedor(true) because that method writes 1 from
	/// it. It is also set before OnEquipPressed, so the equip check passes and a new purchase is
	/// equipped straight away.
	/// </summary>
	private void OnBuyPressed()
	{
		if (!_pCanBuyCurrent)
		{
			return;
		}
		
		UpdateStudValue(-_currentPriceValue);
		_currentOwned = true;
		_charInitial = GetCharacterIdOfListIndex(_pCharCentreIndex);
		SetDataForCurrentSpeedor(true);
		
		SaveSpeedorShopData();
		SetSpeedorGuiElements();
		
		if (Facades<StatisticsFacade>.Instance != null)
		{
			Facades<StatisticsFacade>.Instance.modifyStat("game", "speedorzBought", 1);
			Facades<StatisticsFacade>.Instance.Save();
		}
		
		Facades<TrackingFacade>.Instance.LogCustomMetric(this._currentName);
		
		SoundManager.Instance.PlayOneShot3DSound("Buy", Vector3.zero);
		// Equip re-checks _pCanEquipCurrent; with owned now true, it equips unless this speedor is
		// already the equipped one.
		OnEquipPressed();
	}
	
	/// <summary>
	/// Stores the centre speedor's name as the selected SPEEDOR value. LookUpInitialSpeedor and the
	/// front shop read this same value back.
	/// </summary>
	private void OnEquipPressed()
	{
		if (!_pCanEquipCurrent)
		{
			return;
		}
		
		_charInitial = GetCharacterIdOfListIndex(_pCharCentreIndex);
		_currentEquiped = true;
		SetDataForCurrentSpeedor(false);
		
		SaveSpeedorShopData();
		SetSpeedorGuiElements();
		Facades<TrackingFacade>.Instance.LogCustomMetric(this._currentName);
	}
	
	/// <summary>
	/// Leaving is blocked while the Locked or Need Studs button is active. On a first play-through
	/// with first entry still set, it goes on to tournament select and clears _firstTimePLay, so
	/// later exits go to the front shop.
	/// </summary>
	private void OnButtonReleaseDone()
	{
		if (_needStudsButton.active)
		{ 
			return;
		}
		
		if (_lockedButton.active)
		{ 
			return;
		}
		
		if (GlobalInGameData._firstTimePLay && GlobalInGameData._firstTimeEntry)
		{
			// Head Back to the Tournament  Screen
			Facades<FlowFacade>.Instance.FollowLink("TournamentSelect");
			GlobalInGameData._firstTimePLay = false;
		}
		else
		{
			// Head Back to the Front Shop
			Facades<FlowFacade>.Instance.FollowLink("ShopFront");
		}
	}
	#endregion
	
	/// <summary>
	/// Positions the carousel on the saved speedor. NameId turns the saved name into a character
	/// id, which is then mapped to a list index. The index is 0 when no saved value exists or the
	/// id is no longer in the list, for example a start character removed by the weed-out.
	/// </summary>
	private void LookUpInitialSpeedor()
	{		
		if (_gameData == null)
		{
			return;
		}
		
		// From the last selected from in the shop, or default to index 0
		if (_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.SPEEDOR, ref GlobalDefines._globalDummyValue))
		{
			_pCharCentreIndex = GetListIndexOfCharacterId(GlobalDefines.NameId(GlobalDefines._globalDummyValue.String));
		}
		else
		{
			_pCharCentreIndex = 0;
		}
		
		_charInitial = GetCharacterIdOfListIndex(_pCharCentreIndex);
	}
	
	private void LookUpDataForCurrentSpeedor()
	{
		if (_gameData == null)
		{
			return;
		}
		
		// The list index is mapped to a character id here because the swap and weed-out make the
		// two differ.
		int currentCharId = GetCharacterIdOfListIndex(_pCharCentreIndex);
		_currentName = GlobalDefines._cInvalidString;
		if (_gameData.ManageSpeedorData(false, GameDataFacade.DATA_PARAM.NAME_ID_SPDR, ref GlobalDefines._globalDummyValue, GlobalDefines.NameString(currentCharId)))
		{
			_currentName = GlobalDefines._globalDummyValue.getText();
		}
		
		// If the price lookup fails, this default stays, and the affordability check below treats
		// it as unaffordable.
		_currentPriceValue = 9898989;
		if (_gameData.ManageSpeedorData(false, GameDataFacade.DATA_PARAM.PRICE_SPDR, ref GlobalDefines._globalDummyValue, GlobalDefines.NameString(currentCharId)))
		{
			_currentPriceValue = (int)GlobalDefines._globalDummyValue.getNumber();
		}
		
		// A failed speed or handling lookup leaves this large default, which lights every bar
		// segment when drawn.
		_currentSpeed = 9898989;
		if (_gameData.ManageSpeedorData(false, GameDataFacade.DATA_PARAM.SPEED_BARS, ref GlobalDefines._globalDummyValue, GlobalDefines.NameString(currentCharId)))
		{
			_currentSpeed = (int)GlobalDefines._globalDummyValue.getNumber();
		}
		
		_currentHandle = 9898989;
		if (_gameData.ManageSpeedorData(false, GameDataFacade.DATA_PARAM.HANDLING_BARS, ref GlobalDefines._globalDummyValue, GlobalDefines.NameString(currentCharId)))
		{
			_currentHandle = (int)GlobalDefines._globalDummyValue.getNumber();
		}
		
		int tempVal = 9898989;
		// The speedor counts as unlocked only when this query writes back 1; any other value,
		// including the untouched default, counts as locked.
		_gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, (GlobalDefines.CHARACTERS)currentCharId, true, false, ref tempVal);
		_currentLocked = (tempVal != 1);
		
		tempVal = 9898989;
		// With the first flag false, the result is read as ownership: the speedor is owned only
		// when the query writes 1.
		_gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, (GlobalDefines.CHARACTERS)currentCharId, false, false, ref tempVal);
		_currentOwned = tempVal == 1;
		
		// Equipped when the saved SPEEDOR name equals this speedor's name string.
		_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.SPEEDOR, ref GlobalDefines._globalDummyValue);
		_currentEquiped = GlobalDefines._globalDummyValue.getText() == GlobalDefines.NameString(currentCharId);
		
		// Equal studs and price is affordable: a price of 500 passes with 500 studs and fails with
		// 499.
		_currentAffordable = (_currentPriceValue == 9898989 || _currentPriceValue > _currentStudsValue) ? false : true;
	
		tempVal = 9898989;
		// For the neighbours, only the lock state is needed, to drive the side lock icons.
		_gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, (GlobalDefines.CHARACTERS)GetCharacterIdOfListIndex(_pCharLeftIndex), true, false, ref tempVal);
		_currentLeftLocked = (tempVal != 1);
		
		tempVal = 9898989;
		_gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, (GlobalDefines.CHARACTERS)GetCharacterIdOfListIndex(_pCharRightIndex), true, false, ref tempVal);
		_currentRightLocked = (tempVal != 1);

	}
	
	/// <summary>
	/// With bought true, it writes the ownership flag (1 when _currentOwned) for the centre
	/// character. With bought false, it stores the centre character's name as the equipped SPEEDOR.
	/// </summary>
	private void SetDataForCurrentSpeedor(bool bought)
	{
		if (_gameData == null)
		{
			return;
		}

		if (bought == true)
		{
			int show = (_currentOwned) ? 1 : 0;
			_gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.SPEEDOR, (GlobalDefines.CHARACTERS)GetCharacterIdOfListIndex(_pCharCentreIndex), false, true, ref show);
		}
		else
		{
			GlobalDefines._globalDummyValue.setText(GlobalDefines.NameString(GetCharacterIdOfListIndex(_pCharCentreIndex)));
			_gameData.ManageGameData(true, GameDataFacade.DATA_PARAM.SPEEDOR, ref GlobalDefines._globalDummyValue);
		}
	}

	/// <summary>
	/// Removes start-character speedors other than the one in _pVariablePlayerCharacter, hiding
	/// their images first. Walking backwards keeps the remaining indices valid after each RemoveAt.
	/// The side lists are indexed with the same i, so they must be at least as long as the centre
	/// list.
	/// </summary>
	private void WeedOutUnusedSpeedorz()
	{
		for (int i = _speedorImages.Count - 1; i >= 0 ; i--)
		{
			// Non-start characters are kept, and so is the start character the player is currently
			// using.
			if (!GlobalDefines.IsPlayerStartCharacter(_speedorImages[i]._actualCharId))
			{
				continue;
			}
			
			if (_speedorImages[i]._actualCharId == (int)GlobalInGameData._pVariablePlayerCharacter)
			{
				continue;
			}
			
			if (_speedorImages[i]._guiObj != null)
			{
				_speedorImages[i]._guiObj.active = false;
			}
			if (_speedorImagesLeft[i]._guiObj != null)
			{
				_speedorImagesLeft[i]._guiObj.active = false;
			}
			if (_speedorImagesRight[i]._guiObj != null)
			{
				_speedorImagesRight[i]._guiObj.active = false;
			}
			
			// Each removal is made at the same index in all six lists to keep them aligned.
			_speedorImages.RemoveAt(i);
			_speedorImages_Ed.RemoveAt(i);
			
			_speedorImagesLeft.RemoveAt(i);
			_speedorImagesLeft_Ed.RemoveAt(i);
			
			_speedorImagesRight.RemoveAt(i);
			_speedorImagesRight_Ed.RemoveAt(i);
		}
		
		// The carousel then wraps only over the entries that are left.
		_charIdMax = _speedorImages.Count - 1;
	}
	
	/// <summary>
	/// Returns the list position whose _actualCharId matches. The counter also advances on null
	/// entries, so it stays a true position. Returns 0 when nothing matches, which is the same
	/// result as the first entry.
	/// </summary>
	private int GetListIndexOfCharacterId(int charId)
	{
		int index = -1;
		
		foreach (ImageData speedor in _speedorImages)
		{
			index ++;
			
			if (speedor == null)
			{
				continue;
			}
			
			if (speedor._actualCharId == charId)
			{
				return index;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Inverse mapping: an index past the end, or a null entry, gives character id 0.
	/// </summary>
	private int GetCharacterIdOfListIndex(int listIndex)
	{
		if (listIndex < _speedorImages.Count && _speedorImages[listIndex] != null)
		{
			return _speedorImages[listIndex]._actualCharId;
		}
		
		return 0;
	}

	/// <summary>
	/// Redraws from the _current fields. It first hides every centre and side image, then shows
	/// only the centre and its two neighbours, clearing whatever the previous selection showed.
	/// </summary>
	private void SetSpeedorGuiElements()
	{
		foreach (ImageData speedor in _speedorImages)
		{
			if (speedor == null)
			{
				continue;
			}

			if (speedor._guiObj == null)
			{
				continue;
			}
			
			speedor._guiObj.visible = false;
			speedor._guiObj.active = false;
		}
		
		foreach (ImageData speedor in _speedorImagesLeft)
		{
			if (speedor == null)
			{
				continue;
			}
			
			if (speedor._guiObj == null)
			{
				continue;
			}
			
			speedor._guiObj.visible = false;
			speedor._guiObj.active = false;
		}
		
		foreach (ImageData speedor in _speedorImagesRight)
		{
			if (speedor == null)
			{
				continue;
			}
			
			if (speedor._guiObj == null)
			{
				continue;
			}
			
			speedor._guiObj.visible = false;
			speedor._guiObj.active = false;
		}
		
		// The centre image is drawn only when the centre space object was found; unowned speedors
		// are dimmed to _cAlphaUnUsable.
		if (_spaceCentre != null  &&  _speedorImages.Count > _pCharCentreIndex  &&  _speedorImages[_pCharCentreIndex] != null  &&  _speedorImages[_pCharCentreIndex]._guiObj != null)
		{
			_speedorImages[_pCharCentreIndex]._guiObj.active = true;
			_speedorImages[_pCharCentreIndex]._guiObj.visible = true;
			_speedorImages[_pCharCentreIndex]._guiObj.alphaInShader = (_currentOwned) ? _cAlphaUsable : _cAlphaUnUsable;
		}
		
		if (_lockedIcon != null)
		{
			_lockedIcon.visible = _currentLocked;
		}
		
		if (_lockedIconLeft != null)
		{
			_lockedIconLeft.visible = _currentLeftLocked;
			_lockedIconLeft.alphaInShader = _cAlphaOnSide;
		}
		
		if (_lockedIconRight != null)
		{
			_lockedIconRight.visible = _currentRightLocked;
			_lockedIconRight.alphaInShader = _cAlphaOnSide;
		}
		
		if (_speedorName != null)
		{
			_speedorName.guiText = _currentName;
		}
		
		if (_speedorPrice != null)
		{
			// Owned speedors show 0. Otherwise the price is digit-grouped with invariant culture,
			// so 12500 reads as 12,500 whatever the device locale.
			_speedorPrice.guiText = (_currentOwned) ? "0" : string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N0}", _currentPriceValue);
		}
		
		// Lights the first _currentSpeed segments: a speed of 3 shows segments 0 to 2 and hides
		// the rest.
		for (int i = 0; i < _speedBlocks.Length; i++)
		{
			if (_speedBlocks[i] != null)
			{
				// Set the lights up
				_speedBlocks[i].visible = (i < _currentSpeed);
			}
		}
		
		for (int i = 0; i < _handleBlocks.Length; i++)
		{
			if (_handleBlocks[i] != null)
			{
				// Set the lights up
				_handleBlocks[i].visible = (i < _currentHandle);
			}
		}
		
		// Side images come from their own lists at the neighbour indices, at the faded side alpha.
		if (_spaceLeft != null  &&  _speedorImagesLeft.Count > _pCharLeftIndex  &&  _speedorImagesLeft[_pCharLeftIndex] != null  &&  _speedorImagesLeft[_pCharLeftIndex]._guiObj != null)
		{
			_speedorImagesLeft[_pCharLeftIndex]._guiObj.active = true;
			_speedorImagesLeft[_pCharLeftIndex]._guiObj.visible = true;
			_speedorImagesLeft[_pCharLeftIndex]._guiObj.alphaInShader = _cAlphaOnSide;
		}
		
		if (_spaceRight != null  &&  _speedorImagesRight.Count > _pCharRightIndex  &&  _speedorImagesRight[_pCharRightIndex] != null  &&  _speedorImagesRight[_pCharRightIndex]._guiObj != null)
		{
			_speedorImagesRight[_pCharRightIndex]._guiObj.active = true;
			_speedorImagesRight[_pCharRightIndex]._guiObj.visible = true;
			_speedorImagesRight[_pCharRightIndex]._guiObj.alphaInShader = _cAlphaOnSide;
		}

		if (_buyButton != null)
		{
			_buyButton.active = _pCanBuyCurrent;
		}
		
		if (_equipButton != null)
		{
			_equipButton.active = _pCanEquipCurrent;
		}
		
		if (_equippedButton != null)
		{
			_equippedButton.active = _currentEquiped;
		}
		
		if (_lockedButton != null)
		{
			_lockedButton.active = _currentLocked;
		}

		if (_needStudsButton != null)
		{
			// Need Studs is active only when none of the other states apply. Working through the
			// flags, that means an unlocked, unowned speedor that is not affordable.
			_needStudsButton.active = (_currentLocked | _pCanBuyCurrent | _pCanEquipCurrent | _currentEquiped) ? false : true;
		}
	}

	/// <summary>
	/// Single objects are resolved only while their runtime field is null. The image lists are then
	/// built with new entries whose _actualCharId is their editor index.
	/// </summary>
	private void FindGuiObjects()
	{
		#region Find Buttons
		if (_buyButton == null)
		{
			FindSingleGuiObject(ref _buyButton_Ed, ref _buyButton);
		}
		
		if (_equipButton == null)
		{
			FindSingleGuiObject(ref _equipButton_Ed, ref _equipButton);
		}
		
		if (_lockedButton == null)
		{
			FindSingleGuiObject(ref _lockedButton_Ed, ref _lockedButton);
		}
		
		if (_equippedButton == null)
		{
			FindSingleGuiObject(ref _equippedButton_Ed, ref _equippedButton);
		}
		
		if (_needStudsButton == null)
		{
			FindSingleGuiObject(ref _needStudsButton_Ed, ref _needStudsButton);
		}
		#endregion
		
		if (_lockedIcon == null)
		{
			FindSingleGuiObject(ref _lockedIcon_Ed, ref _lockedIcon);
		}
		
		if (_lockedIconLeft == null)
		{
			FindSingleGuiObject(ref _lockedIconLeft_Ed, ref _lockedIconLeft);
		}
		
		if (_lockedIconRight == null)
		{
			FindSingleGuiObject(ref _lockedIconRight_Ed, ref _lockedIconRight);
		}
		
		if (_studsLabel == null)
		{
			FindSingleGuiObject(ref _studsLabel_Ed, ref _studsLabel);
		}
		
		if (_spaceCentre == null )
		{
			FindSingleGuiObject(ref _spaceCentre_Ed, ref _spaceCentre);
		}
		
		if (_spaceLeft == null )
		{
			FindSingleGuiObject(ref _spaceLeft_Ed, ref _spaceLeft);
		}
		
		if (_spaceRight == null )
		{
			FindSingleGuiObject(ref _spaceRight_Ed, ref _spaceRight);
		}
		
		if (_speedorName == null )
		{
			FindSingleGuiObject(ref _speedorName_Ed, ref _speedorName);
		}
		
		if (_speedorPrice == null )
		{
			FindSingleGuiObject(ref _speedorPrice_Ed, ref _speedorPrice);
		}
		
		int count = _speedorImages_Ed.Count;
		for (int i = 0; i < count; i++)
		{
			// Entries are appended, so this must run only once per list; here it runs from
			// OnInitialiseInherited.
			_speedorImages.Insert(i, new ImageData());
			if (_speedorImages_Ed[i] != null)
			{
				_dummyPasser_Ed = _speedorImages_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_speedorImages[i]._guiObj = _dummyPasser;
			}
			_speedorImages[i]._actualCharId = i;
		}

		count = _speedorImagesLeft_Ed.Count;
		for (int i = 0; i < count; i++)
		{
			_speedorImagesLeft.Insert(i, new ImageData());
			if (_speedorImagesLeft_Ed[i] != null)
			{
				_dummyPasser_Ed = _speedorImagesLeft_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_speedorImagesLeft[i]._guiObj = _dummyPasser;
			}
			_speedorImagesLeft[i]._actualCharId = i;
		}

		count = _speedorImagesRight_Ed.Count;
		for (int i = 0; i < count; i++)
		{
			_speedorImagesRight.Insert(i, new ImageData());
			if (_speedorImagesRight_Ed[i] != null)
			{
				_dummyPasser_Ed = _speedorImagesRight_Ed[i];
				FindSingleGuiObject(ref _dummyPasser_Ed, ref _dummyPasser);
				_speedorImagesRight[i]._guiObj = _dummyPasser;
			}
			_speedorImagesRight[i]._actualCharId = i;
		}
		
		count = _speedBlocks_Ed.Length;
		for (int i = 0; i < count; i++)
		{
			// Only non-null editor segments are resolved; missing ones stay null and are skipped
			// when drawing.
			if (_speedBlocks[i] == null && _speedBlocks_Ed[i] != null)
			{
				FindSingleGuiObject(ref _speedBlocks_Ed[i], ref _speedBlocks[i]);
			}
		}

		count = _handleBlocks_Ed.Length;
		for (int i = 0; i < count; i++)
		{
			if (_handleBlocks[i] == null && _handleBlocks_Ed[i] != null)
			{
				FindSingleGuiObject(ref _handleBlocks_Ed[i], ref _handleBlocks[i]);
			}
		}
		
		// Once we've loaded everything swap the 2nd and 10th entries
		ImageData dummyValue;
		
		// After the swap, character 9 sits at list position 1 and character 1 at position 9. Each
		// list needs at least ten entries for this to index.
		dummyValue = _speedorImages[1];
		_speedorImages[1] = _speedorImages[9];
		_speedorImages[9] = dummyValue;
		
		dummyValue = _speedorImagesLeft[1];
		_speedorImagesLeft[1] = _speedorImagesLeft[9];
		_speedorImagesLeft[9] = dummyValue;
		
		dummyValue = _speedorImagesRight[1];
		_speedorImagesRight[1] = _speedorImagesRight[9];
		_speedorImagesRight[9] = dummyValue;
		
		WeedOutUnusedSpeedorz();
	}
}
