using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GUIEd_Screen))]
public abstract class ScreenController : MonoBehaviour      // ancestor class that handles all the common Screen initialization, and provides a lot of useful functionality with the GUI Elements on each screen
{
	// base class for all screen controller classes
		
	#region -variables
	
	#region protected enums
	[System.FlagsAttribute] protected enum SCREENFLAG
	{
		/// <summary>
		/// These are single bits combined in _screenFlags, so several can be set at once.
		/// </summary>
		IsInitialised		= 0x00000001,
		IsVisible			= 0x00000002,
		FirstUpdateOnShown	= 0x00000004,
		/// <summary>
		/// Update clears this after the first visible frame. This class never sets it.
		/// </summary>
		FirstUpdateEver		= 0x00000008,
	};
	#endregion
	#region protected vars
	protected int _currentStudsValue;
	
	protected DeepThought.Neuron _screenVisibilityNeuron;
	protected GUIEd_Screen _screenInspectorScript;
	protected GameDataFacade _gameData;
	#endregion
	#region private vars
	private GUIObject _audioBtnOn;
	private GUIObject _audioBtnOff;
	private GUIObject _fullScreenBtn;
	private GUIObject _studsTotal;
	private GUIObject _textDummy;
	
	private GUIEd_Object _audioBtnOn_Ed;
	private GUIEd_Object _audioBtnOff_Ed;
	private GUIEd_Object _fullScreenBtn_Ed;
	private GUIEd_Object _studsTotal_Ed;
	public GUIEd_Object _textDummy_Ed;
	
	private SCREENFLAG _screenFlags;
	#endregion
	#endregion
	
	#region -inherited implemented methods
	protected abstract void OnScreenActivatedInherited();
	protected abstract void OnScreenDeactivatedInherited();
	protected abstract void OnInitialiseInherited();
	protected abstract void OnUpdateInherited();
	protected abstract void OnLocationChangeInherited(string[] info);
	#endregion
	
	#region -update(base)
	private void Update()
	{
		//only update if the screen 'should' be updating		
		if(!CheckFlag(SCREENFLAG.IsVisible))
		{
			return;
		}		
		
		// one time initialise of screens on first update after being set visible, don't do it in the ingame start as gui objects haven't been initialised yet, don't want to do it in OnScreenActivated for in game as the object might have been disabled if and we'd be calling onScreenActive again in the start function
		if(!CheckFlag(SCREENFLAG.IsInitialised))
		{
			Initialise();
		}
		
		// first update that's called on the screen after it's has been set visible (i have to do this in update as i really need all gui objects to have been properly 
		// initialised before I can go accessing their data)
		if(CheckFlag(SCREENFLAG.FirstUpdateOnShown))
		{
			// The refresh runs before OnUpdateInherited, so subclasses see current studs and sound
			// buttons on the first frame after being shown.
			UpdateStudValue();
			
			if(SoundManager.Instance != null)
			{
				if(_audioBtnOn != null)
				{
					// The on button shows while muted and the off button while not, so exactly one
					// of the pair is active.
					_audioBtnOn.active = SoundManager.Instance.Mute;			
				}
				if(_audioBtnOff != null)
				{
					_audioBtnOff.active = !SoundManager.Instance.Mute;			
				}
			}
		}
		
		// call the Update function of children screen controllers (which will be called for the first time in this frame as we call the chain of updates before doing the cleanup actions)
		OnUpdateInherited();
		
		//set flag here so children don't have to deal with this
		SetFlag(SCREENFLAG.FirstUpdateOnShown, false);
		
		//first time update attended to, remove
		if(CheckFlag(SCREENFLAG.FirstUpdateEver))
		{
			ToggleFlag(SCREENFLAG.FirstUpdateEver);	
		}
	}
	#endregion
	
	#region -gui event handlers
	
	public void OnLocationChange(string[] info)
	{
		// Makes the next visible Update refresh the studs and the sound buttons.
		SetFlag(SCREENFLAG.FirstUpdateOnShown, true);
				
		GlobalInGameData._pHudShown = false;
		
		UpdateStudValue();
		
		OnLocationChangeInherited(info);
	}
	
	//Note: Event handler for the main menu screen being activated
	public void OnScreenActivated()
	{
		// _gameData must be set before Initialise, because UpdateStudValue returns early while it
		// is null.
		_gameData = GlobalInGameData._pGameDataFacade;

		// one time initialise of screens on activation (though now we do it in the update loop on first update, so this is somewhat redundant)
		if(!CheckFlag(SCREENFLAG.IsInitialised))
		{
			Initialise();
		}
		
		OnScreenActivatedInherited();
		
		// Visible is set last, so Update does nothing until the subclass activation hook has run.
		SetFlag(SCREENFLAG.IsVisible, true);
	}
	
	//Note: Event handler for the main menu screen being deactived
	public void OnScreenDeactivated()
	{
		OnScreenDeactivatedInherited();

		SetFlag(SCREENFLAG.IsVisible, false);
	}
	
	public void Initialise()
	{
		// call the Initialise function of children screen controllers
		OnInitialiseInherited();
		
		_screenInspectorScript = gameObject.GetComponent<GUIEd_Screen>();
		
		if(_screenInspectorScript != null)
		{
			_audioBtnOn_Ed = _screenInspectorScript.GetGUIObject("navBtnsHolder/audioBtn");
			// Each object is looked up only while still null, so a repeated Initialise keeps the
			// references it found earlier.
			if(_audioBtnOn == null && _audioBtnOn_Ed != null)
			{
				FindSingleGuiObject(ref _audioBtnOn_Ed, ref _audioBtnOn);
			}
			
			_audioBtnOff_Ed = _screenInspectorScript.GetGUIObject("navBtnsHolder/audioBtnOff");
			if(_audioBtnOff == null && _audioBtnOff_Ed != null)
			{
				FindSingleGuiObject(ref _audioBtnOff_Ed, ref _audioBtnOff);
			}
			
			_fullScreenBtn_Ed = _screenInspectorScript.GetGUIObject("navBtnsHolder/fullScreenBtn");
			if(_fullScreenBtn == null && _fullScreenBtn_Ed != null)
			{
				FindSingleGuiObject(ref _fullScreenBtn_Ed, ref _fullScreenBtn);
			}
			
			_studsTotal_Ed = _screenInspectorScript.GetGUIObject("navBtnsHolder/studsTotal/label");
			if(_studsTotal == null && _studsTotal_Ed != null)
			{
				FindSingleGuiObject(ref _studsTotal_Ed, ref _studsTotal);
			}
			
			// _textDummy_Ed comes from the inspector rather than a path lookup. Without it,
			// LocalizeString leaves strings unchanged.
			if(_textDummy == null && _textDummy_Ed != null)
			{
				FindSingleGuiObject(ref _textDummy_Ed, ref _textDummy);
			}
		}

		SetFlag(SCREENFLAG.IsInitialised, true);
		// Any FirstUpdateOnShown request raised before initialisation is dropped here.
		SetFlag(SCREENFLAG.FirstUpdateOnShown, false);
	}
	#endregion
	
	#region - flag handling
	// WARNING: use sparingly for simpler screen updating logic
	protected bool CheckFlag(SCREENFLAG flag)
	{
		// This is true when any bit of flag is set, so with a combined mask it means any rather
		// than all.
		return (_screenFlags & flag) != 0;
	}
	
	protected void ToggleFlag(SCREENFLAG flag)
	{
		_screenFlags ^= flag;
	}
	
	protected void SetFlag(SCREENFLAG flag, bool set)
	{
		// It toggles only on a mismatch, so setting a flag that is already set changes nothing.
		if(CheckFlag(flag) != set)
			ToggleFlag(flag);
	}
	#endregion
	
	#region - gui and real element manipulation
	protected void FindSingleGuiObject(ref GUIEd_Object edObj, ref GUIObject obj)				// Individual finder
	{
		if(edObj != null)
		{
			// The runtime object comes from the editor wrapper. If that is null, an error is
			// logged and obj is left null.
			obj = edObj._object;
			if(obj == null)
			{
				Debug.LogError("ScreenController::FindGUiObjects() - " + edObj.name + " Set Cant be found.");
			}
		}
	}

	/// <summary>
	/// Pairs an inspector-assigned editor object with its runtime GUI object for playing, stopping
	/// and fading its animation.
	/// </summary>
	[System.Serializable]
	public class ElementFxData
	{
		public GUIEd_Object _element_Ed;
		
		internal GUIObject 	_element;
		internal int 		_dummyInt;
		internal float		_dummyFloat;
		internal float 		_speed 	= 1f;
		float 				_alpha 	= 1f;
		public bool _pPlaying
		{
			get
			{
				return GetAnimPlaying();
			}
		}
		public float _pAlpha
		{
			get
			{
				return _alpha;
			}
			set
			{
				_alpha 					= value;
				// The alpha is cached even without an element. The shader is written only when its
				// value differs.
				if(_element != null && _element.alphaInShader != _alpha)
					_element.alphaInShader 	= _alpha;
			}
		}
		internal void Play()
		{
			// play the animation
			if(_element_Ed != null)
			{
				_element_Ed.OnPlayAnimation(_speed);
			}
		}
		
		internal float GetAnimParametric()
		{
			if(_element_Ed != null)
			{
				return _element_Ed.OnGetAnimParametric();
			}
			// Without an editor object, this returns the GlobalDefines._cInvalidFloat sentinel
			// instead of a progress value.
			return GlobalDefines._cInvalidFloat;
		}
		
		internal bool GetAnimPlaying()
		{
			if(_element_Ed != null)
			{
				return _element_Ed.OnGetAnimPlaying();
			}
			return false;
		}
		
		internal void Rewind()
		{
			// Rewind always stops first, even when there is no animation component to rewind.
			Stop();
			
			if(_element_Ed != null && _element_Ed.animation != null)
			{
				_element_Ed.OnRewindAnimation();
			}
		}
		
		internal void Stop()
		{
			if(_element_Ed != null && _element_Ed.animation != null)
			{
				_element_Ed.OnStopAnimation();
			}
		}
	}
	#region -button event handlers
	
	protected void OnFullScreen()
	{
		Screen.fullScreen = !Screen.fullScreen;
	}
	
	#endregion
	
	#endregion

	#region - sound event handlers
	protected void OnMute()
	{
		if(SoundManager.Instance != null)
		{
			// Mute is toggled first, so the buttons below reflect the new state.
			SoundManager.Instance.Mute = !SoundManager.Instance.Mute;
			
			if(_audioBtnOn != null)
			{
				_audioBtnOn.active = SoundManager.Instance.Mute;			
			}
			if(_audioBtnOff != null)
			{
				_audioBtnOff.active = !SoundManager.Instance.Mute;			
			}
		}
	}
	
	protected void OnButtonHover()
	{
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlayOneShot3DSound("Menu_HoverOver",Vector3.zero);
	}
	
	protected void OnButtonLeave()
	{
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlayOneShot3DSound("Menu_HoverOff",Vector3.zero);
	}
	
	protected void OnButtonPress()
	{
	}
	
	protected void OnButtonRelease()
	{
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlayOneShot3DSound("Menu_Select_02",Vector3.zero);
	}
	
	protected void OnBackButtonRelease()
	{
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlayOneShot3DSound("Menu_Back_02",Vector3.zero);
	}
	
	protected void OnLockedButtonRelease()
	{
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlayOneShot3DSound("Menu_Locked",Vector3.zero);
	}
	
	#endregion
	
	#region - stud handling
	// update the GUI Element of the Stud Value and also updates the player data value if a value is passed in
	protected void UpdateStudValue(int numChange = 0)
	{
		if(_gameData == null) return;
		// Zero means display only: the studs are re-read and shown without changing the stored
		// total.
		if (numChange != 0)
			_gameData.ModifyStuds(numChange);
		_currentStudsValue = _gameData.GetStudsValue();
		if (_studsTotal == null)
		{
			// A lookup here covers calls that arrive before Initialise, such as OnLocationChange.
			FindSingleGuiObject(ref _studsTotal_Ed, ref _studsTotal);
		}
		if (_studsTotal != null)
		{
			Debug.Log("Setting Stud Value to be: " + _currentStudsValue);
			// Invariant culture with N0 gives comma-grouped whole numbers, so 1234567 shows as
			// 1,234,567.
			_studsTotal.guiText			= string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:N0}",_currentStudsValue);
			_studsTotal.Refresh(true);
		}
	}
	#endregion
	
	#region - utility functions
	// give the screen time to render before undoing CPU intensive stuff such as particle effect generation during
	// event sequences.

	protected IEnumerator RenderDelay()					// many functions need a small amount of time to render in order to function (so no visual artifacts)
	{
		yield return new WaitForSeconds(2.0f);
	}
	
	// NOTE - do not change from 2.0f or any sequences that depend on screen switching will break!
	protected IEnumerator WindowDelay()					// used to remove the overlap on events that happen good cliping of windows again during transition
	{
		yield return new WaitForSeconds(2.0f);
	}
	
	/// <summary>
	/// Passes the string ID through the dummy text object. The ref string is replaced only when
	/// that object resolves text data, so otherwise it keeps the ID.
	/// </summary>
	protected void LocalizeString(ref string stringToLocalize)
	{
		if(_textDummy == null) return;
			
		_textDummy.guiText = stringToLocalize;
		
		_textDummy.onChange("textid");
					
		if(_textDummy.HasTextData())
		{
			stringToLocalize = _textDummy.textData.GetLocalisedText();
		}		
	}
	#endregion
	
	#region - Achievement Handling stuff
	internal enum IMAGE_TYPES
	{
		CHI,
		FLAG,
		HEAD,
		PARTS,
		STUD,
		TIMER,
		INVALID,
		/// <summary>
		/// NUM_IMAGETYPES aliases INVALID, so it equals 6, the count of real image types.
		/// </summary>
		NUM_IMAGETYPES = INVALID,
	};
	
	[System.Serializable]
	public class AchievementBar 		// Achievement Gui Object Elements
	{
		// unlock status
		internal bool			_unlocked;
		
		// string id for the achievement name and description
		internal string			_nameId;
		internal string			_descId;
		
		// enum for the Achievement Catagory, so we can figure out which image to show
		internal IMAGE_TYPES	_imageType;
		
		// Assignable Ed objects
		public GUIEd_Object 	_nameText_Ed;
		public GUIEd_Object 	_descText_Ed;
		public GUIEd_Object 	_lockedIcon_Ed;
		public GUIEd_Object 	_tickedIcon_Ed;
		public GUIEd_Object 	_chi_Ed;
		public GUIEd_Object 	_flag_Ed;
		public GUIEd_Object 	_head_Ed;
		public GUIEd_Object 	_parts_Ed;
		public GUIEd_Object 	_stud_Ed;
		public GUIEd_Object 	_timer_Ed;
		
		// Set Real gui Objects
		internal GUIObject 		_nameText;
		internal GUIObject 		_descText;
		internal GUIObject 		_lockedIcon;
		internal GUIObject 		_tickedIcon;
		internal GUIObject 		_chi;
		internal GUIObject 		_flag;
		internal GUIObject 		_head;
		internal GUIObject 		_parts;
		internal GUIObject 		_stud;
		internal GUIObject 		_timer;
	};
	#endregion
	#region -AchievementIconHandling
	/// <summary>
	/// Friends and any unknown category fall back to the head image.
	/// </summary>
	internal ScreenController.IMAGE_TYPES GetAchiCatagoryImageType(string catagory)
	{
		switch(catagory)
		{
		case "studs":
			return IMAGE_TYPES.STUD;
		case "chi":
			return IMAGE_TYPES.CHI;
		case "speedorz":
		case "customisation":
			return IMAGE_TYPES.PARTS;
		case "stars":
			return IMAGE_TYPES.FLAG;
		case "wins":
		case "stages":
			return IMAGE_TYPES.TIMER;		
		case "friends":
		default:
			return IMAGE_TYPES.HEAD;		
		}
	}
	#endregion
	
	#region -ImageHandling
	internal class ImageData				// An External Class to hold referances to some Gui Objects that need the magic of anims to viualise them together
	{
		public ImageData()
		{}
		
		internal int 		_actualCharId;			// the id of the character when we are passed in a number (caharacters are numbered from 1+ hence why its done this way (character unlocked array) ) 
		internal GUIObject 	_guiObj;
	}
	#endregion
}
