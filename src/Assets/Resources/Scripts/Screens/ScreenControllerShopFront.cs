/*
 * Shows the player's current selection on the shop front: one speedor image plus one head, one
 * torso and one legs image, each picked by index from its own array of images. Activation clears
 * _firstTimeEntry and resolves the editor objects into GUIObjects. Each location change reads the
 * saved speedor and body-part names from _gameData, turns each name into an index with NameId, and
 * shows only the image at that index in each array.
 */
using System;
using UnityEngine;

public class ScreenControllerShopFront : ScreenController
{
	// GUI Ed Objects
	public GUIEd_Object _studsLabel_Ed;

    /// <summary>
    /// Editor-side images, one per index, which FindGuiObjects resolves into the matching private
    /// GUIObject arrays below.
    /// </summary>
    public GUIEd_Object[] _speedorImages_Ed = new GUIEd_Object[17];
	public GUIEd_Object[] _charImagesHead_Ed = new GUIEd_Object[17];
	public GUIEd_Object[] _charImagesTorso_Ed = new GUIEd_Object[17];
	public GUIEd_Object[] _charImagesLegs_Ed = new GUIEd_Object[17];

	// GUI Objects
	private GUIObject _studsLabel;
	
	private GUIObject[] _speedorImages = new GUIObject[17];
	private GUIObject[] _charImagesHead = new GUIObject[17];
	private GUIObject[] _charImagesTorso = new GUIObject[17];
	private GUIObject[] _charImagesLegs = new GUIObject[17];
	
	// Current Character Variables
	private int _currentHead;
	/// <summary>
	/// Indices into the image arrays; each is 0 when no saved value is found for it.
	/// </summary>
	private int _currentTorso;
	private int _currentLegs;
	private int _currentSpeedor;
	
    #region Unity Callbacks
	protected override void OnInitialiseInherited()
	{
	}

	protected override void OnScreenActivatedInherited()
	{
		// Cleared on entering the front shop; the speedor shop's leave and done routes read this
		// flag to choose between the first-play path and the front shop.
		GlobalInGameData._firstTimeEntry = false;
		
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
		// Data must be read before drawing, because SetGuiElements indexes the arrays with the
		// values LookUpData has just set.
		LookUpData();
		SetGuiElements();
	}

	/// <summary>
	/// Each index is reset to 0 before its read, so a missing saved value shows image 0. With no
	/// _gameData the method returns early and the previous indices stay in place.
	/// </summary>
	private void LookUpData()
	{
		if (_gameData == null)
		{
			return;
		}
		
		_currentHead = 0;
		_currentTorso = 0;
		_currentLegs = 0;
		_currentSpeedor = 0;
		
		// From the last selected from in the shop, or default to index 0
		if (_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.SPEEDOR, ref GlobalDefines._globalDummyValue))
		{
			_currentSpeedor = GlobalDefines.NameId(GlobalDefines._globalDummyValue.String);
			Debug.Log("SPEEDOR " + _currentSpeedor);
		}
		
		if (_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.CHAR_DATA_FIRST, ref GlobalDefines._globalDummyValue))
		{
			_currentHead = GlobalDefines.NameId(GlobalDefines._globalDummyValue.String);
			Debug.Log("HEAD " + _currentHead);
		}
		
		if (_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.TORSO, ref GlobalDefines._globalDummyValue))
		{
			_currentTorso = GlobalDefines.NameId(GlobalDefines._globalDummyValue.String);
			Debug.Log("TORSO " + _currentTorso);
		}
		
		if (_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.LEGS, ref GlobalDefines._globalDummyValue))
		{
			_currentLegs = GlobalDefines.NameId(GlobalDefines._globalDummyValue.String);
			Debug.Log("LEGS " + _currentLegs);
		}
		

	}
	
	/// <summary>
	/// For speedor and head, every image is hidden first and then only the one at the current index
	/// is shown, so an earlier selection does not stay visible. Head images are also refreshed
	/// after each change; the other arrays are not.
	/// </summary>
	private void SetGuiElements()
	{
		int i = 0;
		foreach (GUIObject speedorImage in _speedorImages)
		{
			if (speedorImage != null)
			{
				speedorImage.visible = false;
				speedorImage.active = false;
			}
		}
		
		if (_speedorImages[_currentSpeedor] != null)
		{
			_speedorImages[_currentSpeedor].visible = true;
			_speedorImages[_currentSpeedor].active = true;
		}
		
		// Character Default Head Images
		i = 0;
		foreach (GUIObject charHead in _charImagesHead)
		{
			if (charHead != null)
			{	
				charHead.visible = false;
				charHead.active = false;
				charHead.Refresh(true);
			}
		}
		
		if (_charImagesHead[_currentHead] != null)
		{
			_charImagesHead[_currentHead].visible = true;
			_charImagesHead[_currentHead].active = true;
			_charImagesHead[_currentHead].Refresh(true);
		}
		
		// Character Default Torso Images
		i = 0;
		// Torso and legs use a running counter instead: only the image whose array position equals
		// the current index is shown. For example, _currentTorso 2 shows only the third torso
		// image.
		foreach (GUIObject charTorso in _charImagesTorso)
		{
			if (charTorso != null)
			{
				charTorso.visible = (i == _currentTorso) ? true : false;
				charTorso.active = (i == _currentTorso) ? true : false;
			}
			
			i++;
		}

		// Character Default Legs Images
		i = 0;
		foreach (GUIObject charLegs in _charImagesLegs)
		{
			if (charLegs != null)
			{
				charLegs.visible = (i == _currentLegs) ? true : false;
				charLegs.active = (i == _currentLegs) ? true : false;
			}
			
			i++;
		}

	}

	/// <summary>
	/// Only empty slots are looked up, so repeated activations keep the objects that were already
	/// found.
	/// </summary>
	private void FindGuiObjects()
	{
		if (_studsLabel_Ed != null)
		{
			FindSingleGuiObject(ref _studsLabel_Ed, ref _studsLabel);
		}
		
		int count = _speedorImages_Ed.Length;
		for (int i = 0; i < count; i++)
		{
			if (_speedorImages[i] == null)
			{
				FindSingleGuiObject(ref _speedorImages_Ed[i], ref _speedorImages[i]);
			}
		}

		count = _charImagesHead_Ed.Length;
		for (int j = 0; j < count; j++)
		{
			if (_charImagesHead[j] == null)
			{
				FindSingleGuiObject(ref _charImagesHead_Ed[j], ref _charImagesHead[j]);
			}
		}

		count = _charImagesTorso_Ed.Length;
		for (int k = 0; k < count; k++)
		{
			if (_charImagesTorso[k] == null)
			{
				FindSingleGuiObject(ref _charImagesTorso_Ed[k], ref _charImagesTorso[k]);
			}
		}

		count = _charImagesLegs_Ed.Length;
		for (int l = 0; l < count; l++)
		{
			if (_charImagesLegs[l] == null)
			{
				FindSingleGuiObject(ref _charImagesLegs_Ed[l], ref _charImagesLegs[l]);
			}
		}
	}
}
