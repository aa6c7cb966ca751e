/*
 * Plays a timed sequence of splash screens after removing the pre-main loading objects, then
 * follows the "Intro" flow link once. Activation resolves each screen's GUI objects from their
 * editor references. A location change resets the sequence and sets every screen's starting
 * opacity. Each frame, the update runs each screen through FADE_IN, TIME and FADE_OUT, advancing
 * _currentScreen until it reaches _numScreens and then switching to DONE. _hasSentDoneMessage
 * keeps the Intro link from being followed more than once per activation.
 */
using System;
using System.Collections.Generic;
using DeepThought;
using UnityEngine;

public class ScreenControllerSplash : ScreenController
{
	public ScreenControllerSplash()
	{
	}

	protected override void OnScreenActivatedInherited()
	{
		UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("PreMainCamera"));
		UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("preMainScreen"));
		UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("preMainScreenIOS960"));
		UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("preMainScreenIOS1024"));
		UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("preMainScreenIOS1136"));
		UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("preMainScreenIOS2048"));
		UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("preMainSpinner"));
		// _numScreens must be set before FindGuiObjects, which skips the screen lookup when it is
		// zero or less.
		this._numScreens = this._screens.Length;
		this.FindGuiObjects();
		this._hasSentDoneMessage = false;
		// -1 is Unity's SleepTimeout.NeverSleep, so the device screen does not dim while splashes
		// play.
		UnityEngine.Screen.sleepTimeout = -1;
	}

	protected override void OnScreenDeactivatedInherited()
	{
	}

	protected override void OnInitialiseInherited()
	{
	}

	protected override void OnUpdateInherited()
	{
		// While access is not allowed the sequence stays frozen, and only the not-supported
		// message set up on location change is visible.
		if (!this._allowAccessToGame)
		{
			return;
		}
		switch (this._state)
		{
		case ScreenControllerSplash.STATE.FADE_IN:
			// The fade-in phase writes full opacity at once rather than ramping it, then holds for
			// _screenFadeTime seconds; _reverseAlpha swaps the written value to 0.
			if (this._time < this._screenFadeTime)
			{
				this._time += UnityEngine.Time.deltaTime;
				if (this._screens[this._currentScreen] != null)
				{
					this._alpha = 1f;
					this._alpha = ((!this._screens[this._currentScreen]._reverseAlpha) ? this._alpha : (1f - this._alpha));
					foreach (GUIObject guiobject in this._screens[this._currentScreen]._objects)
					{
						if (guiobject != null)
						{
							if (guiobject.alphaInShader != this._alpha)
							{
								guiobject.alphaInShader = this._alpha;
							}
						}
					}
				}
			}
			else
			{
				this._time = 0f;
				this._state = ScreenControllerSplash.STATE.TIME;
			}
			break;
		// Holds the fully shown screen for _screenDisplayTime seconds, 1.5 by default.
		case ScreenControllerSplash.STATE.TIME:
			if (this._time < this._screenDisplayTime)
			{
				this._time += UnityEngine.Time.deltaTime;
			}
			else
			{
				this._time = 0f;
				this._state = ScreenControllerSplash.STATE.FADE_OUT;
			}
			break;
		case ScreenControllerSplash.STATE.FADE_OUT:
			if (this._time < this._screenFadeTime)
			{
				this._time += UnityEngine.Time.deltaTime;
			}
			else
			{
				// The screen is hidden only after the fade-out wait ends, by writing 0, or 1 when
				// _reverseAlpha is set.
				if (this._screens[this._currentScreen] != null)
				{
					this._alpha = 0f;
					this._alpha = ((!this._screens[this._currentScreen]._reverseAlpha) ? this._alpha : (1f - this._alpha));
					foreach (GUIObject guiobject in this._screens[this._currentScreen]._objects)
					{
						if (guiobject != null)
						{
							if (guiobject.alphaInShader != this._alpha)
							{
								guiobject.alphaInShader = this._alpha;
							}
						}
					}
				}
				UnityEngine.Debug.Log("TIME_MAX = " + this._time);
				this._time = 0f;
				// After the first screen the fade time grows from 0.75 to 2.0 seconds. Screen 0
				// therefore takes about 0.75 + 1.5 + 0.75 = 3.0 s, and each later screen about 2.0
				// + 1.5 + 2.0 = 5.5 s. OnLocationChangeInherited does not reset this value.
				if (this._currentScreen == 0)
				{
					this._screenFadeTime += 1.25f;
				}
				this._currentScreen++;
				// With three screens, indices 0, 1 and 2 are played; incrementing past 2 gives 3,
				// which equals _numScreens, so the state becomes DONE.
				this._state = ((this._currentScreen != this._numScreens) ? ScreenControllerSplash.STATE.FADE_IN : ScreenControllerSplash.STATE.DONE);
			}
			break;
		case ScreenControllerSplash.STATE.DONE:
			this.OnDone();
			break;
		}
	}

	/// <summary>
	/// Restarts the cycle at the fade-in of screen 0 and sets initial opacities; with no screens it
	/// goes straight to OnDone.
	/// </summary>
	protected override void OnLocationChangeInherited(string[] info)
	{
		this._time = 0f;
		this._alpha = 1f;
		this._currentScreen = 0;
		this._state = ScreenControllerSplash.STATE.FADE_IN;
		if (this._numScreens <= 0)
		{
			this.OnDone();
			return;
		}
		bool isFirstScreen = true;
		if (this._notSupportedMessage != null)
		{
			foreach (GUIObject guiobject in this._notSupportedMessage._objects)
			{
				if (guiobject != null)
				{
					// The not-supported message is shown only when access is refused; otherwise it
					// is hidden and deactivated.
					if (!this._allowAccessToGame)
					{
						guiobject.alphaInShader = (this._notSupportedMessage._reverseAlpha ? 0f : 1f);
					}
					else
					{
						guiobject.alphaInShader = (this._notSupportedMessage._reverseAlpha ? 1f : 0f);
						guiobject.active = false;
					}
				}
			}
		}
		foreach (ScreenControllerSplash.SplashElements splashElements in this._screens)
		{
			if (splashElements != null)
			{
				foreach (GUIObject guiobject in splashElements._objects)
				{
					if (guiobject != null)
					{
						// Only the first non-null screen starts visible, and only if access is
						// allowed; every other screen starts hidden. Null entries leave
						// isFirstScreen unchanged.
						if (isFirstScreen && this._allowAccessToGame)
						{
							guiobject.alphaInShader = (splashElements._reverseAlpha ? 0f : 1f);
						}
						else
						{
							guiobject.alphaInShader = (splashElements._reverseAlpha ? 1f : 0f);
						}
					}
				}
				isFirstScreen = false;
			}
		}
	}

	/// <summary>
	/// Repeated DONE updates return here without following the link again; the flag is cleared on
	/// each activation.
	/// </summary>
	private void OnDone()
	{
		if (this._hasSentDoneMessage)
		{
			return;
		}
		this._hasSentDoneMessage = true;
		Facades<FlowFacade>.Instance.FollowLink("Intro");
	}

	/// <summary>
	/// Sizes the runtime GUIObject arrays to match the editor arrays and resolves only entries
	/// still null, so repeated activations keep objects already found.
	/// </summary>
	private void FindGuiObjects()
	{
		if (this._notSupportedMessage != null)
		{
			if (this._notSupportedMessage._objects == null)
			{
				this._notSupportedMessage._objects = new GUIObject[this._notSupportedMessage._objects_Ed.Length];
			}
			for (int i = 0; i < this._notSupportedMessage._objects_Ed.Length; i++)
			{
				if (this._notSupportedMessage._objects[i] == null)
				{
					this.FindSingleGuiObject(ref this._notSupportedMessage._objects_Ed[i], ref this._notSupportedMessage._objects[i]);
				}
			}
		}
		if (this._numScreens <= 0)
		{
			return;
		}
		foreach (ScreenControllerSplash.SplashElements splashElements in this._screens)
		{
			if (splashElements != null)
			{
				if (splashElements._objects_Ed != null)
				{
					if (splashElements._objects_Ed.Length != 0)
					{
						if (splashElements._objects == null)
						{
							splashElements._objects = new GUIObject[splashElements._objects_Ed.Length];
						}
						for (int j = 0; j < splashElements._objects_Ed.Length; j++)
						{
							if (splashElements._objects[j] == null)
							{
								this.FindSingleGuiObject(ref splashElements._objects_Ed[j], ref splashElements._objects[j]);
							}
						}
					}
				}
			}
		}
	}

	public ScreenControllerSplash.SplashElements _notSupportedMessage;

	public ScreenControllerSplash.SplashElements[] _screens;

	private int _numScreens;

	private int _currentScreen;

	private bool _hasSentDoneMessage;

	private float _time;

	private float _alpha;

	private ScreenControllerSplash.STATE _state;

	private float _screenDisplayTime = 1.5f;

	private float _screenFadeTime = 0.75f;

	private bool _allowAccessToGame = true;

	private List<Neuron> _childList = new List<Neuron>();

	[Serializable]
	public class SplashElements
	{
		public bool _reverseAlpha;

		public GUIEd_Object[] _objects_Ed;

		internal GUIObject[] _objects;
	}

	private enum STATE
	{
		FADE_IN,
		TIME,
		FADE_OUT,
		DONE
	}
}
