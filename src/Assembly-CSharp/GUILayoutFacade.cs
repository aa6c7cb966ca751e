/*
 * Acts as the central GUI layout neuron: it registers itself as a facade, loads the font children
 * under "fonts", and keeps every screen dock under its "root" child. Messages drive it: initialise
 * adds a tick relay, each tick compares the fullscreen state, and onLocationChange activates the
 * dock named by the message's currentLocation and deactivates or freezes the previous one
 * according to the solo, overlay and modal flags of the docks. When IS_LOW_MEMORY_MODE is set, a
 * dock that is missing is loaded from Resources by a coroutine and the docks being left are
 * destroyed, except the ones named in exceptionScreens. While the load runs, the message waits in
 * _locationChangeTempStorage, and changeDock reads it from there. The facade also tracks the
 * logical screen size and the fullscreen flag that ToggleFullscreen applies.
 */
using DeepThought;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUILayoutFacade : Neuron
{
	/// <summary>
	/// When true, onLocationChange goes through OnLocationChangeMonoScreenMode, which loads and
	/// destroys docks, and not through OnLocationChange.
	/// </summary>
	public static bool IS_LOW_MEMORY_MODE = false;

	/// <summary>
	/// In low-memory mode, docks with these names are deactivated or made non-interactive but are
	/// never destroyed by changeDock.
	/// </summary>
	private static List<string> exceptionScreens = new List<string>
	{
		"TutorialScreen_Mobile",
		"Pause_Mobile"
	};

	/// <summary>
	/// Logical screen size, written only by SetScreenDimensions.
	/// </summary>
	private float _screenWidth = 700;
	private float _screenHeight = 525;
	private Neuron _fonts;
	private bool _fullScreen = false;
	private bool _refreshing = false;
	/// <summary>
	/// Holds the location-change message between OnLocationChangeMonoScreenMode and changeDock. A
	/// second change that arrives during a dock load replaces it before the callback reads it.
	/// </summary>
	private Neuron _locationChangeTempStorage;

	public enum Message
	{
		Activate,
		Deactivate,
		Interactive,
		NonInteractive
	}

	public float ScreenWidth
	{
		get
		{
			// Screen size is looked up only when the stored value is 0. RefreshScreenDimensions
			// can still leave it at 0 if Screen reports a zero size.
			if (_screenWidth == 0)
			{
				RefreshScreenDimensions();
			}
			return _screenWidth;
		}
	}

	public float ScreenHeight
	{
		get
		{
			if (_screenHeight == 0)
			{
				RefreshScreenDimensions();
			}
			return _screenHeight;
		}
	}

	public bool Fullscreen
	{
		get { return _fullScreen; }
	}

	public bool Refreshing
	{
		get { return _refreshing; }
	}

	private bool _interactive = true;

	public bool interactive
	{
		get { return _interactive; }
		set { _interactive = value; }
	}
	
	/// <summary>
	/// Windowed size captured by RefreshScreenDimensions. ToggleFullscreen falls back to it outside
	/// the editor when it leaves fullscreen.
	/// </summary>
	private float _defaultScreenWidth = 700;
	
	private float _defaultScreenHeight = 525;
	
	/// <summary>
	/// The four message neurons are built once, and every SendMessage call sends the same instances
	/// again.
	/// </summary>
	private Neuron _activateMessage = Extensions.CreateMessage("activate", "down");
	
	private Neuron _deactivateMessage = Extensions.CreateMessage("deactivate", "down");
	
	private Neuron _interactiveMessage = Extensions.CreateMessage("interactive", "down");
	
	private Neuron _noninteractiveMessage = Extensions.CreateMessage("noninteractive", "down");
	
	/// <summary>
	/// Maps the enum value to its prebuilt message and sends it to the given root. An unrecognised
	/// value sends nothing.
	/// </summary>
	public void SendMessage(Neuron root, Message messageType, string param = null)
	{
		switch (messageType)
		{
			case Message.Activate:
				root.message(_activateMessage);
				break;

			case Message.Deactivate:
				root.message(_deactivateMessage);
				break;

			case Message.Interactive:
				root.message(_interactiveMessage);
				break;

			case Message.NonInteractive:
				root.message(_noninteractiveMessage);
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Registers these type names with NeuronFactoryStore, so that nodes created under those names
	/// are built as the matching classes, then runs GUIObject's own static setup.
	/// </summary>
	public static void StaticInitialise()
	{
		NeuronFactoryStore.add<GUIObject>("uiobj");
		NeuronFactoryStore.add<GUIScreenDock>("dock");
		NeuronFactoryStore.add<GUILoader>("GUILoader");
		NeuronFactoryStore.add<GUIFont>("GUIFont");
		NeuronFactoryStore.add<Neuron>("default");
		NeuronFactoryStore.add<GUIInputButton>("button");
		NeuronFactoryStore.add<GUIScrollArea>("scrollarea");
		NeuronFactoryStore.add<GUIDragger>("dragger");
		GUIObject.StaticInitialise();
	}

	public void AddScreenDock(GUIScreenDock dock)
	{
		// The dock is added under root so GetDock can find it at "root/<name>". Its Unity object
		// starts inactive.
		getChild("root").add(dock);
		dock.MonoScreen.gameObject.SetActive(false);
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		// Base handling runs before this class reacts to the message.
		base.onMessage(messageItem, resultItem);

		string messageName = messageItem.getName();
		switch (messageName)
		{
			case INITIALISE_STRING:
				// Only when a DeepThoughtRoot facade exists does this neuron become the target of
				// a relay named "<name>_relay" in the tick relay list.
				if (Facades<DeepThoughtRoot>.Instance != null)
				{
					Neuron relayList = Facades<DeepThoughtRoot>.Instance.GetTickRelayList();
					Relay relay = Extensions.CreateNode(string.Format("{0}_relay",getName()), "relay", relayList) as Relay;
					relay.SetTarget(this);
				}
				break;

			case "guiRepaint":
				Repaint();
				break;

			case "postRender":
				PostRender();
				break;

			case "onLocationChange":
				if( IS_LOW_MEMORY_MODE )
				{
					OnLocationChangeMonoScreenMode(messageItem);
				}
				else
				{
					OnLocationChange(messageItem);
				}
				break;

			case "sendMessageToScreen":
				SendMessageToScreen(messageItem);
				break;

			case "onLocalisationLoaded":
				OnLocalisationLoaded();
				break;

			case TICK_STRING:
				// Each tick only checks whether the fullscreen state has changed.
				UpdateFullScreen();
				break;

			default:
				break;
		}
	}
	
	/// <summary>
	/// Loads every GUIFont child. In play mode it also records the current screen size as the
	/// default windowed size and clears the fullscreen flag.
	/// </summary>
	private void Initialise()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("Initialising GUI Layout");
		}

		foreach (Neuron fontNeuron_ in _fonts)
		{
			if (fontNeuron_ is GUIFont)
			{
				(fontNeuron_ as GUIFont).LoadAndInitialise();
			}
		}
		if (Application.isPlaying )
		{
			RefreshScreenDimensions();
			_fullScreen = false;
		}
	}

	public GUILayoutFacade(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
		// _fonts must be set before Initialise runs, because Initialise iterates it. Registration
		// as the facade happens last.
		_fonts = getChild("fonts");

		Initialise();

		Facades<GUILayoutFacade>.Register(this);
	}

	private void RefreshScreenDimensions()
	{
		// A zero Screen size is ignored, so the previous dimensions and defaults stay in place.
		if (Screen.width == 0 || Screen.height == 0)
		{
			return;
		}

		SetScreenDimensions(Screen.width, Screen.height);

		_defaultScreenWidth = Screen.width;
		_defaultScreenHeight = Screen.height;
	}

	/// <summary>
	/// Outside the editor, a mismatch between the stored flag and Screen.fullScreen (for example
	/// after an OS-level switch) triggers ToggleFullscreen, which brings _fullScreen back in line.
	/// </summary>
	private void UpdateFullScreen()
	{
		if ( !( Application.isEditor ) )
		{
			if (_fullScreen != Screen.fullScreen)
			{
				ToggleFullscreen();
			}
		}
	}

	private void SendMessageToScreen(Neuron messageItem)
	{
		// Reads the target dock name from "screen" and the Unity method name from "unityMessage".
		// The screen component is enabled before the message is forwarded, and a missing receiver
		// is not treated as an error.
		string screenName = messageItem.getText("screen");
		GUIScreenDock dock = GetDock(screenName);
		if (dock != null && dock.MonoScreen != null)
		{
			dock.MonoScreen.enabled = true;
			dock.MonoScreen.SendMessage(messageItem.getText("unityMessage"), SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Debug.LogWarning(screenName + " not found, or has no mono screen");
		}
	}

	public void SetScreenDimensions(float width, float height)
	{
		Debug.Log( "SetScreenDimensions: " + width + " by " + height );
		_screenWidth = width;
		_screenHeight = height;
	}

	private void Repaint()
	{
	}

	private void PostRender()
	{
	}

	/// <summary>
	/// Normal-mode location change. Docks are only activated here, never destroyed. When the
	/// current and previous dock are the same one, the flags are left alone but the screen is still
	/// told about the change.
	/// </summary>
	private void OnLocationChange(Neuron messageItem)
	{
		string previousLocation = messageItem.getText("previousLocation");
		string currentLocation = messageItem.getText("currentLocation");
		string locationLink = messageItem.getText("link");

		if (Debug.isDebugBuild)
		{
			Debug.Log(string.Format("GUI Layout Facade: Flow Location Has Changed From {0} to {1} via link {2}", previousLocation, currentLocation, locationLink));
		}

		GUIScreenDock prevDock = GetDock(previousLocation);
		GUIScreenDock currentDock = GetDock(currentLocation);

		if (currentDock != null)
		{
			if (currentDock != prevDock)
			{
				if (currentDock.solo)
				{
					// turn off all other docks
					foreach (GUIScreenDock dock in getChild("root"))
					{
						if (dock != currentDock)
						{
							dock.active = false;
							dock.interactive = false;
						}
					}
				}
				else if (prevDock != null)
				{
					// Example: a non-modal overlay over a previous dock leaves it active and
					// interactive. A modal overlay over a non-modal dock keeps it visible but, in
					// the next check, non-interactive. A modal dock replacing another modal dock
					// hides it, even when the new one is an overlay.
					if (!currentDock.overlay || (prevDock.modal && currentDock.modal))
					{
						prevDock.active = false;

					}

					if (currentDock.modal && prevDock.active == true)
					{
						//prevent user interaction
						prevDock.interactive = false;
					}
				}

				if (currentDock.active == false)
				{
					currentDock.active = true;
				}

				if(currentDock.interactive == false )
				{
					currentDock.interactive = true;
				}
			}

			if (currentDock.MonoScreen != null)
			{
				currentDock.MonoScreen.enabled = true;
				// The screen receives the previous location and the link as a two-element string
				// array.
				currentDock.MonoScreen.gameObject.SendMessage("OnLocationChange", new string[] { previousLocation, locationLink }, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			Debug.LogWarning("Current dock was null via link " + locationLink);
		}

		// The GUI camera is switched on after every change, including the case where no current
		// dock was found.
		visible = true;
	}

	/// <summary>
	/// Does nothing in edit mode unless force is true. It calls Initialise on each GUIFont, not
	/// LoadAndInitialise as the constructor does.
	/// </summary>
	public void OnLocalisationLoaded( bool force = false )
	{
		Debug.Log( "GUILayoutFacade: OnLocalisationLoaded" );
		if( !force && !Application.isPlaying )
		{
			return;
		}

		Debug.Log("Initialising Fonts");
		foreach( Neuron fontNeuron in _fonts )
        {
			if (fontNeuron is GUIFont)
			{
				(fontNeuron as GUIFont).Initialise();
			}
		}
	}

	public GUIScreenDock GetDock(string name)
	{
		// Null or empty names give null. Otherwise the dock is looked up at "root/<name>", and a
		// node that is not a GUIScreenDock also gives null.
		if (name == null || name == string.Empty)
		{
			return null;
		}

		string path = "root/" + name;
		Neuron neuron = tryGetNeuron(path);
		return neuron as GUIScreenDock;
	}

	/// <summary>
	/// Linear search over the font children that returns the first GUIFont whose _pFontName
	/// matches. If none matches, it logs a warning and returns null.
	/// </summary>
	public GUIFont GetFont(string fontName)
	{
		if (_fonts.numChildren > 0)
		{
			foreach (Neuron fontNeuron in _fonts)
	        {
				if (fontNeuron is GUIFont)
				{
					GUIFont fontNeuron_ = fontNeuron as GUIFont;
					if (fontNeuron_._pFontName == fontName)
					{
						return fontNeuron_;
					}
				}
			}			
		}

		Debug.LogWarning("ELDELIA - GUILayoutFacade::GetFont - the font requested can not be found. Font Name: " + fontName);

		return null;
	}

	// ! Mobile Memory Saver Change !
	private void OnLocationChangeMonoScreenMode(Neuron messageItem)
	{
		Debug.Log("GUILayoutFacade: Received notification of location change.");

		// Asking for the location already shown is a no-op in this mode, so a dock is never
		// destroyed and then reloaded for the same name.
		string nextLocation = messageItem.getText("currentLocation");
		string prevLocation = messageItem.getText("previousLocation");

		// If we requested to reload the same location, don't do anything.
		if( prevLocation == nextLocation )
		{
			Debug.Log("GUILayoutFacade: Location is already [" + nextLocation + "], not changing screen.");
			return;
		}

		GUIScreenDock dock = GetDock(nextLocation);


		// Stored before either branch, because changeDock always reads the message from this
		// field, whether it is called now or after the load.
		_locationChangeTempStorage = messageItem;
		if( dock == null )
		{
			// We'll kill the old one when the new one is completely instantiated and initialised.
			DeepThoughtBehaviour.Instance.StartCoroutine(loadDock(nextLocation, prevLocation, changeDock));
		}
		else
		{
			changeDock();
		}
	}


	/// <summary>
	/// Applies the same solo, overlay and modal rules as OnLocationChange, but destroys the docks
	/// it hides. There is no guard for the current and previous dock being equal, because
	/// OnLocationChangeMonoScreenMode has already filtered that case out.
	/// </summary>
	private void changeDock()
	{
		Neuron messageItem = _locationChangeTempStorage;
		string previousLocation = messageItem.getText("previousLocation");
		string currentLocation = messageItem.getText("currentLocation");
		string locationLink = messageItem.getText("link");

		Debug.Log(string.Format("GUI Layout Facade: Flow Location Has Changed From {0} to {1} via link {2}", previousLocation, currentLocation, locationLink));

		GUIScreenDock prevDock = GetDock(previousLocation);
		GUIScreenDock currentDock = GetDock(currentLocation);

		if (currentDock != null)
		{
			Debug.Log("Activating " + currentDock.getName());
			if (currentDock.solo)
			{
				// ! Mobile Memory Saver Change !
				foreach (GUIScreenDock dock in getChild("root"))
				{
					// Under a solo dock, every other dock is deactivated. Docks in
					// exceptionScreens are only made non-interactive, and all the others are
					// destroyed.
					if (dock != null && dock != currentDock)
					{
						dock.active = false;
						if (!exceptionScreens.Contains(dock.getName()))
						{
							killDock(dock);
						}
						else
						{
							dock.interactive = false;
						}
					}
				}
			}
			else if (prevDock != null)
			{
				Debug.Log("Previous dock non null");
				if (!currentDock.overlay || (prevDock.modal && currentDock.modal) )
				{
					prevDock.active = false;
					// The previous dock is destroyed only when it differs from the current one and
					// its name is not an exception.
					if ( prevDock != currentDock && !exceptionScreens.Contains( previousLocation ) )
					{
						// ! Mobile Memory Saver Change !
						killDock( prevDock );
					}
				}

				if (currentDock.modal && prevDock.active == true)
				{
					//prevent user interaction
					prevDock.interactive = false;
				}
			}
			else
			{
				Debug.Log("Previous dock null");
			}

			if (currentDock.active == false)
			{
				currentDock.active = true;
			}

			if (currentDock.interactive == false)
			{
				currentDock.interactive = true;
			}

			if (currentDock.MonoScreen != null)
			{
				currentDock.MonoScreen.enabled = true;
				currentDock.MonoScreen.gameObject.SendMessage("OnLocationChange", new string[] { previousLocation, locationLink }, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			Debug.LogWarning("Current dock was null via link " + locationLink);
		}

		visible = true;
	}

	/// <summary>
	/// Freezes the previous dock and sets the fade alpha to 1, then loads the prefab named dockName
	/// from Resources and instantiates it, with end-of-frame waits between the steps. The polling
	/// loop ends only when GetDock finds dockName under root, so the instantiated prefab must lead
	/// to a dock with exactly that name being added there. Only after that is the fade cleared and
	/// onComplete invoked.
	/// </summary>
	private IEnumerator loadDock(string dockName, string previousDockName, DeepThoughtBehaviour.ReturnFunction onComplete)
	{
		Debug.Log("GUILayoutFacade: Loading dock [" + dockName + "]...");
		GUIScreenDock previousDock = GetDock(previousDockName);
		if (previousDock != null)
		{
			previousDock.interactive = false;
		}
		DeepThoughtBehaviour.Instance.totalFadeAlpha = 1.0f;
		yield return new WaitForEndOfFrame();
		GameObject dockPrefab = Resources.Load(dockName) as GameObject;
		yield return new WaitForEndOfFrame();
		MonoBehaviour.Instantiate(dockPrefab);

		yield return new WaitForEndOfFrame();

		// Leave a frame or so for the Start methods to be called - they matter
		GUIScreenDock instance = null;
		do
		{
			yield return new WaitForEndOfFrame();
			instance = GetDock(dockName);
		} while (instance == null);
		DeepThoughtBehaviour.Instance.totalFadeAlpha = 0f;

		Debug.Log("GUILayoutFacade: Dock ["+dockName+"] loaded.");
		// When the dock has loaded, if there's an onComplete then call it. Otherwise just return.
		// Actual location change code is in GUILayoutFacade::changeDock().
		if (onComplete != null)
		{
			onComplete();
		}
	}

	private void killDock(GUIScreenDock dock)
	{
		// A null or dead dock is only logged and left alone.
		if (dock == null || !dock.Alive)
		{
			Debug.Log("GUILayoutFacade: Cannot kill that which does not live [" + (dock == null ? "Null" : dock.getName()) + "]");
			return;
		}

		Debug.Log("GUILayoutFacade: Dock killed [" + dock.getName() + "]");
		// The game object is taken before kill and Dispose, so it can still be destroyed
		// afterwards. Destroy is used in play mode, DestroyImmediate in the editor, and
		// Resources.UnloadUnusedAssets then releases what the removed dock no longer uses.
		GameObject go = dock.MonoScreen.gameObject;
		dock.kill();
		dock.Dispose();

		if (Application.isPlaying)
		{
			MonoBehaviour.Destroy(go);
		}
		else
		{
			MonoBehaviour.DestroyImmediate(go);
		}
		Resources.UnloadUnusedAssets();
	}

	public void ToggleFullscreen()
	{
		// toggledFullScreen is true exactly when the stored flag and Screen.fullScreen disagree.
		// Trace: stored false, Screen true gives toggled true, which equals Screen, so it takes
		// the fullscreen branch with no SetResolution unless the size differs. Both false gives
		// toggled false, so it goes fullscreen and calls SetResolution(..., true). Both true gives
		// toggled false, so it goes windowed at the default size and calls SetResolution(...,
		// false).
		bool toggledFullScreen = ( _fullScreen == Screen.fullScreen ) ? false : true;

		if( toggledFullScreen != Screen.fullScreen )
		{
			SetScreenDimensions( Application.isEditor ? Screen.width : _defaultScreenWidth, Application.isEditor ? Screen.height : _defaultScreenHeight);
			_fullScreen = false;
		}
		else
		{
			Resolution[] resolutions = Screen.resolutions;
			if( Debug.isDebugBuild )
			{
				foreach( Resolution res in resolutions )
				{
					Debug.Log( string.Format( "Layout Facade: supported full screen res: [{0}, {1}]", res.width, res.height ) );
				}
				Debug.Log( "Selecting highest screen resolution ..." );
			}

			// Treats the last entry of Screen.resolutions as the highest resolution. In the editor
			// the current Screen size is used instead.
			Resolution resolution = resolutions[resolutions.Length - 1];
			SetScreenDimensions( Application.isEditor ? Screen.width : resolution.width, Application.isEditor ? Screen.height : resolution.height );

			_fullScreen = true;
		}

		if( !toggledFullScreen || ( _fullScreen && ( Screen.width != _screenWidth || Screen.height != _screenHeight ) ) )
		{
			Screen.SetResolution( ( int )_screenWidth, ( int )_screenHeight, _fullScreen );
		}

		// Every dock screen is refreshed for the new size. The later steps then restore the active
		// state of the current dock and, under an overlay, of the previous dock.
		foreach( Neuron neuron in getChild( "root" ) )
		{
			if( neuron as GUIScreenDock != null )
			{
				( neuron as GUIScreenDock ).MonoScreen.Refresh();
			}
		}

		GUIScreenDock currentDock = GetDock( Facades<FlowFacade>.Instance.CurrentLocation );
		GUIScreenDock prevDock = GetDock( Facades<FlowFacade>.Instance.PreviousLocation );

		if( prevDock != null && currentDock != null && currentDock.overlay )
		{
			prevDock.active = true;
			// Under an overlay, the previous dock stays visible but takes input only when the
			// overlay is not modal.
			prevDock.interactive = !currentDock.modal;
			prevDock.MonoScreen.SendRefreshMessage();
		}

		if( currentDock != null )
		{
			currentDock.active = true;
			currentDock.MonoScreen.SendRefreshMessage();
		}

		Facades<GUIRenderFacade>.Instance.Refresh();
	}

	/// <summary>
	/// Write-only: switches the GUI render camera "gui00" on or off.
	/// </summary>
	public bool visible
	{
		set
		{
			Facades<GUIRenderFacade>.Instance.GetCamera("gui00").enabled = value;
		}
	}

	/// <summary>
	/// Re-runs Initialise on every GUIFont child, with no play-mode check, unlike
	/// OnLocalisationLoaded.
	/// </summary>
	public void RefreshFontSet()
	{
		if (_fonts.numChildren > 0)
		{
			foreach (Neuron fontNeuron in _fonts)
	        {
				if (fontNeuron is GUIFont)
				{
					GUIFont fontNeuron_ = fontNeuron as GUIFont;
					fontNeuron_.Initialise();
				}
			}			
		}
	}
	
	public void Refresh()
	{
		// Refreshing reads true while the docks rebuild. Each dock's active state is read before
		// MonoScreen.Refresh and written back afterwards, so the refresh cannot leave a dock shown
		// or hidden differently from before.
		_refreshing = true;
		foreach (GUIScreenDock dock in getChild("root"))
		{
			bool active = dock.MonoScreen.isActive;
			dock.MonoScreen.Refresh();
			dock.active = active;
		}
		_refreshing = false;
	}
}
