/*
 * Shows one tutorial overlay with the game paused, cycling its highlight objects on a timer. It
 * leaves after three seconds or when the player turns tutorials off. A location change saves
 * Time.timeScale, sets it to zero, records the tutorial as displayed and picks the matching
 * TutorialData. Because the game clock is stopped, all timing uses Time.realtimeSinceStartup
 * differences against _lastGlobaltime. Exiting runs a countdown in the count text, then restores
 * the time scale, saves the displayed-tutorial flags and goes back in the flow.
 */
using System;
using DeepThought;
using UnityEngine;

public class ScreenControllerTutorials : ScreenController
{
	#region Standard calls
	protected override void OnScreenActivatedInherited()
	{
		this._initialTime = Time.realtimeSinceStartup;
		this.FindGuiObjects();
	}

	protected override void OnScreenDeactivatedInherited()
	{
	}

	protected override void OnInitialiseInherited()
	{
	}

	/// <summary>
	/// Both branches measure elapsed time against _lastGlobaltime, so it must be updated only after
	/// them.
	/// </summary>
	protected override void OnUpdateInherited()
	{
		if (this._exitPressed)
		{
			this.UpdateExitFlash();
		}
		else if (this._activeData != null)
		{
			// When the countdown runs out, the current flash object is hidden, the index advances
			// with wrap-around and the next one is shown; with three flashes the order is 0, 1, 2,
			// 0.
			this._activeData._flashCountDown -= Time.realtimeSinceStartup - this._lastGlobaltime;
			if (this._activeData._flashCountDown <= 0f)
			{
				this._activeData.ActivateCurrentFlash(false);
				this._activeData.IterateCurrentFlash();
				this._activeData.ActivateCurrentFlash(true);
			}
		}
		this._lastGlobaltime = Time.realtimeSinceStartup;
		// Three real seconds after activation the exit starts on its own; later calls change
		// nothing further.
		if (this._lastGlobaltime - this._initialTime > 3f)
		{
			this.OnExitPressed();
		}
	}

	protected override void OnLocationChangeInherited(string[] info)
	{
		// The saved scale is restored when the exit countdown finishes.
		this._originalTimeScale = Time.timeScale;
		Time.timeScale = 0f;
		this._exitPressed = false;
		this._exitIteration = _cNumExitFlashes;
		this._exitCount = _cExitFlash;
		this._activeType = GlobalInGameData._pCurrentTutorial;
		this.SetGuiElements();
		this._waitingForInput = !Input.anyKey;
		this._lastGlobaltime = Time.realtimeSinceStartup;
		GlobalInGameData._tutorialsDisplayed[(int)this._activeType] = true;
	}

	/// <summary>
	/// Marks all 11 tutorial slots as displayed and turns help off before exiting; once exit has
	/// begun, the call does nothing.
	/// </summary>
	private void OnTurnOffPressed()
	{
		if (this._exitPressed)
		{
			return;
		}
		GlobalInGameData._pHelpOn = false;
		for (int i = 0; i < 11; i++)
		{
			GlobalInGameData._tutorialsDisplayed[i] = true;
		}
		this.OnExitPressed();
	}
	#endregion

	#region Private methods

	private void OnExitPressed()
	{
		if (this._activeData != null)
		{
			this._activeData.ActivateCurrentFlash(false);
		}
		this._exitPressed = true;
	}

	/// <summary>
	/// Each real second decrements _exitIteration, and the count text shows the new value. Starting
	/// from 3, the player sees 3, 2, 1, and the screen closes when the value reaches 0, about three
	/// seconds after exit starts.
	/// </summary>
	private void UpdateExitFlash()
	{
		this._exitCount -= Time.realtimeSinceStartup - this._lastGlobaltime;
		if (this._exitCount < 0f)
		{
			this._exitCount = _cExitFlash;
			this._exitIteration--;
		}
		if (this._countText != null)
		{
			this._countText.guiText = this._exitIteration.ToString();
			this._countText.active = true;
		}
		if (this._exitIteration <= 0)
		{
			this._activeData = null;
			Time.timeScale = this._originalTimeScale;
			if (this._countText != null)
			{
				this._countText.guiText = string.Empty;
				this._countText.active = false;
			}
			this._gameData.SaveTutorialsDisplayed();
			this._gameData.Save("tutorials");
			if (Facades<FlowFacade>.Instance != null)
			{
				Facades<FlowFacade>.Instance.GoBack(string.Empty);
			}
		}
	}
	#endregion

	#region Private Methods

	private void SetGuiElements()
	{
		// If more than one entry has the active type, the last one is used; it starts at flash 0
		// with a full _flashRate countdown.
		foreach (ScreenControllerTutorials.TutorialData tutorialData in this._tutorialData)
		{
			if (tutorialData != null)
			{
				if (tutorialData._type == this._activeType)
				{
					this._activeData = tutorialData;
					this._activeData._currentFlash = 0;
					this._activeData.ActivateCurrentFlash(true);
					this._activeData._flashCountDown = this._activeData._flashRate;
					if (this._titleText != null)
					{
						this._titleText.guiText = this._activeData._titleTextId;
					}
					if (this._countText != null)
					{
						this._countText.guiText = string.Empty;
						this._countText.active = false;
					}
				}
			}
		}
	}

	private void FindGuiObjects()
	{
		if (this._titleText == null)
		{
			this.FindSingleGuiObject(ref this._titleText_Ed, ref this._titleText);
		}
		if (this._countText == null)
		{
			this.FindSingleGuiObject(ref this._countText_Ed, ref this._countText);
		}
		foreach (ScreenControllerTutorials.TutorialData tutorialData in this._tutorialData)
		{
			if (tutorialData != null)
			{
				tutorialData._numFlashes = tutorialData._flashObject_Ed.Length;
				if (tutorialData._numFlashes != 0)
				{
					// The runtime array is rebuilt on every activation. Each flash object and its
					// "uiobj" children are made visible, then the object is deactivated, so only
					// the one switched on by ActivateCurrentFlash appears.
					tutorialData._flashObject = new GUIObject[tutorialData._numFlashes];
					for (int j = 0; j < tutorialData._numFlashes; j++)
					{
						this.FindSingleGuiObject(ref tutorialData._flashObject_Ed[j], ref tutorialData._flashObject[j]);
						if (tutorialData._flashObject[j] != null)
						{
							tutorialData._flashObject[j].visible = true;
							System.Collections.Generic.List<Neuron> list = new System.Collections.Generic.List<Neuron>();
							tutorialData._flashObject[j].getChildren(list);
							GUIObject guiobject = null;
							foreach (Neuron neuron in list)
							{
								if (neuron.getType() == "uiobj")
								{
									guiobject = (tutorialData._flashObject[j].tryGetChild(neuron.getName()) as GUIObject);
									guiobject.visible = true;
								}
							}
							tutorialData._flashObject[j].active = false;
						}
					}
				}
			}
		}
	}

    #endregion
    
    #region Private fields

	/// <summary>
	/// Sets the number of exit countdown steps; each step lasts _cExitFlash seconds.
	/// </summary>
	private const int _cNumExitFlashes = 3;

	private const float _cExitFlash = 1f;

	public GUIEd_Object _titleText_Ed;

	public GUIEd_Object _countText_Ed;

	private int _exitIteration;

	private bool _waitingForInput;

	private bool _exitPressed;

	private float _exitCount;

	private float _lastGlobaltime;

	private ScreenControllerTutorials.TutorialData _activeData;

	private GlobalDefines.TUTORIALS _activeType;

	private float _initialTime;

	private GUIObject _titleText;

	private GUIObject _countText;

	public ScreenControllerTutorials.TutorialData[] _tutorialData = new ScreenControllerTutorials.TutorialData[11];

	private float _originalTimeScale = 1f;

    [Serializable]
	public class TutorialData
	{
		public GlobalDefines.TUTORIALS _type;

		public string _titleTextId;

		public GUIEd_Object[] _flashObject_Ed;

		internal int _numFlashes;

		internal int _currentFlash;

		internal float _flashCountDown;

		internal GUIObject[] _flashObject;

		public float _flashRate = 1f;

		/// <summary>
		/// Advances to the next flash, returns to 0 after the last one, and restarts the countdown.
		/// </summary>
		internal void IterateCurrentFlash()
		{
			this._currentFlash++;
			if (this._currentFlash >= this._numFlashes)
			{
				this._currentFlash = 0;
			}
			this._flashCountDown = this._flashRate;
		}

		/// <summary>
		/// Does nothing when the flash objects have not been resolved or the index is out of range.
		/// </summary>
		internal void ActivateCurrentFlash(bool active)
		{
			if (this._flashObject == null)
			{
				return;
			}
			if (this._currentFlash >= this._flashObject.Length)
			{
				return;
			}
			if (this._flashObject[this._currentFlash] != null)
			{
				this._flashObject[this._currentFlash].active = active;
			}
		}
	}
	
	#endregion
}
