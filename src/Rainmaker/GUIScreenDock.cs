using DeepThought;
using UnityEngine;

// A screen of the layout (node "dock" under GUILayoutFacade's "root", named after the flow location it shows). Its
// GUIEd_Screen object makes it; the screen's GUIObjects are its descendants. Turning it on shows the screen's object
// and tells its scripts OnScreenActivated; turning it off tells them OnScreenDeactivated and hides the object.
// Its flags (children "solo", "overlay", "modal") say how GUILayoutFacade treats the other docks when it comes on.
public class GUIScreenDock : NeuronEx, IGUIObject
{
	#region Constants
	private const string SOLO_PROPERTY = "solo";
	private const string OVERLAY_PROPERTY = "overlay";
	private const string MODAL_PROPERTY = "modal";
	private const string ZDEPTH_PROPERTY = "zdepth";
	#endregion

	#region Private Variables
	private GUIEd_Screen _monoScreen;
	private bool _active = false;
	private bool _interactive = true;
	#endregion

	#region Constructors
	public GUIScreenDock(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
		_monoScreen = parameters.param as GUIEd_Screen;
	}
	#endregion

	#region Properties
	public GUIEd_Screen MonoScreen
	{
		get { return _monoScreen; }
	}

	public bool solo
	{
		get { return getBoolean(SOLO_PROPERTY); }
	}

	public bool overlay
	{
		get { return getBoolean(OVERLAY_PROPERTY); }
	}

	public bool modal
	{
		get { return getBoolean(MODAL_PROPERTY); }
	}

	// Off when made (GUILayoutFacade.AddScreenDock hides the screen's object).
	public bool active
	{
		get { return _active; }
		set
		{
			if (_active == value)
			{
				return;
			}
			_active = value;

			GameObject screenObject = _monoScreen != null ? _monoScreen.gameObject : null;
			if (value)
			{
				if (screenObject != null)
				{
					screenObject.SetActive(true);
				}
				SendLayoutMessage(GUILayoutFacade.Message.Activate);
				if (screenObject != null)
				{
					screenObject.SendMessage("OnScreenActivated", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				// an inactive object gets no messages, so the scripts hear of it before the object goes
				if (screenObject != null)
				{
					screenObject.SendMessage("OnScreenDeactivated", SendMessageOptions.DontRequireReceiver);
				}
				SendLayoutMessage(GUILayoutFacade.Message.Deactivate);
				if (screenObject != null)
				{
					screenObject.SetActive(false);
				}
			}
		}
	}

	// Buttons on the dock react only while it is interactive.
	public bool interactive
	{
		get { return _interactive; }
		set
		{
			if (_interactive == value)
			{
				return;
			}
			_interactive = value;
			SendLayoutMessage(value ? GUILayoutFacade.Message.Interactive : GUILayoutFacade.Message.NonInteractive);
		}
	}

	public float depth
	{
		get { return getNumber(ZDEPTH_PROPERTY); }
	}

	// The whole layout.
	public Rect screenBounds
	{
		get
		{
			GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
			if (layout == null)
			{
				return new Rect(0f, 0f, Screen.width, Screen.height);
			}
			return new Rect(0f, 0f, layout.ScreenWidth, layout.ScreenHeight);
		}
	}
	#endregion

	#region Private Methods
	private void SendLayoutMessage(GUILayoutFacade.Message messageType)
	{
		GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
		if (layout != null)
		{
			layout.SendMessage(this, messageType);
		}
	}
	#endregion
}
