using DeepThought;
using UnityEngine;

// The button of a GUI object (node "button" under its uiobj, made when its GUIEd_Object has events). Each tick it
// hit-tests the mouse against the object's screen bounds and runs the events of its GUIEd_Object: Over and Leave as
// the pointer enters and leaves, Press when the left button goes down over it, Held each tick after while it stays
// down, Release when it comes up. Each runs the object's state animation, its signals and its GUIEd_Events (handlers
// sent by SendMessage, to the screen's object unless the event names another). It reacts only while its object (and
// the objects above it) and its dock are active and interactive.
public class GUIInputButton : NeuronEx
{
	#region Constants
	private const string DRAG_ON_HELD_PROPERTY = "dragOnHeld";
	private const string LEAVE_ON_DRAG_PROPERTY = "leaveOnDrag";
	private const int MOUSE_BUTTON = 0;
	#endregion

	#region Private Variables
	private GUIEd_Object _editorObject = null;
	private Relay _relay = null;
	private bool _over = false;
	private bool _pressed = false;
	private bool _wasDown = false;
	#endregion

	#region Constructors
	public GUIInputButton(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
	}
	#endregion

	#region Public Methods
	public void SetEditorObject(GUIEd_Object editorObject)
	{
		_editorObject = editorObject;
	}

	// Forgets the pointer: after the object is turned on or off nothing is over or pressed, and a button already held
	// down does not count as a press.
	public void ResetState(bool active)
	{
		_over = false;
		_pressed = false;
		_wasDown = Input.GetMouseButton(MOUSE_BUTTON);
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);

		switch (messageItem.getName())
		{
			case INITIALISE_STRING:
				AddRelay();
				break;

			case TICK_STRING:
				Tick();
				break;

			case "activate":
				ResetState(true);
				break;

			case "deactivate":
			case "noninteractive":
				ResetState(false);
				break;
		}
	}

	public override void onChange(int type, Neuron neuron)
	{
		if (type == CHANGE_REMOVED && _relay != null)
		{
			_relay.kill();
			_relay = null;
		}
		base.onChange(type, neuron);
	}
	#endregion

	#region Private Methods
	// The tick reaches the button through a relay of its own in the tick relay list of the tree's root.
	private void AddRelay()
	{
		if (_relay != null && _relay.Alive)
		{
			return;
		}

		DeepThoughtRoot root = getRoot() as DeepThoughtRoot;
		if (root == null)
		{
			root = Facades<DeepThoughtRoot>.Instance;
		}
		if (root == null)
		{
			Debug.LogWarning("GUIInputButton::AddRelay - no DeepThoughtRoot, '" + getPath() + "' gets no ticks");
			return;
		}

		_relay = Extensions.CreateNode(GetOwnerName() + "_button_relay", "relay", root.GetTickRelayList()) as Relay;
		if (_relay == null)
		{
			Debug.LogError("GUIInputButton::AddRelay - the type 'relay' is not registered, '" + getPath() + "' gets no ticks");
			return;
		}
		_relay.SetTarget(this);
	}

	private void Tick()
	{
		GUIObject owner = getParent() as GUIObject;
		bool down = Input.GetMouseButton(MOUSE_BUTTON);
		bool wentDown = !_wasDown && (down || Input.GetMouseButtonDown(MOUSE_BUTTON));
		_wasDown = down;

		if (owner == null || _editorObject == null || !IsLive(owner))
		{
			_over = false;
			_pressed = false;
			return;
		}

		bool hit = HitTest(owner);
		bool dragOnHeld = owner.getBoolean(DRAG_ON_HELD_PROPERTY);
		bool leaveOnDrag = owner.getBoolean(LEAVE_ON_DRAG_PROPERTY);

		if (hit && !_over)
		{
			_over = true;
			Fire("Over");
		}
		else if (!hit && _over && (!_pressed || leaveOnDrag))
		{
			_over = false;
			Fire("Leave");
		}

		if (!_pressed)
		{
			if (wentDown && hit)
			{
				_pressed = true;
				Fire("Press");
				if (!down)
				{
					_pressed = false;
					Fire("Release");
				}
			}
		}
		else if (!hit && !dragOnHeld)
		{
			// dragged off: the press is lost
			_pressed = false;
		}
		else if (down)
		{
			Fire("Held");
		}
		else
		{
			_pressed = false;
			Fire("Release");
		}

		// a leave held back while dragging comes once the press is over
		if (!_pressed && !hit && _over)
		{
			_over = false;
			Fire("Leave");
		}
	}

	private bool IsLive(GUIObject owner)
	{
		GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
		if (layout != null && !layout.interactive)
		{
			return false;
		}

		GUIScreenDock dock = owner.Screen;
		if (dock == null || !dock.active || !dock.interactive || !owner.interactive)
		{
			return false;
		}

		for (GUIObject guiObject = owner; guiObject != null; guiObject = guiObject.getParent() as GUIObject)
		{
			if (guiObject.monoObject == null || !guiObject.active)
			{
				return false;
			}
		}
		return true;
	}

	// The mouse (pixels, origin bottom left) in layout pixels (origin top left), against the object's screen bounds,
	// or the ellipse inside them when the object's mask is one.
	private bool HitTest(GUIObject owner)
	{
		float screenWidth = Mathf.Max(1, Screen.width);
		float screenHeight = Mathf.Max(1, Screen.height);
		float layoutWidth = screenWidth;
		float layoutHeight = screenHeight;
		GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
		if (layout != null)
		{
			layoutWidth = layout.ScreenWidth;
			layoutHeight = layout.ScreenHeight;
		}

		Vector3 mouse = Input.mousePosition;
		float x = mouse.x * layoutWidth / screenWidth;
		float y = (screenHeight - mouse.y) * layoutHeight / screenHeight;

		Rect bounds = owner.screenBounds;
		if (bounds.width <= 0f || bounds.height <= 0f)
		{
			return false;
		}

		if (_editorObject.buttonMask == GUIEd_Object.ButtonMask.Ellipse)
		{
			float scale = _editorObject.ellipseMaskPercent / 100f;
			float radiusX = bounds.width * 0.5f * scale;
			float radiusY = bounds.height * 0.5f * scale;
			if (radiusX <= 0f || radiusY <= 0f)
			{
				return false;
			}
			float dx = (x - (bounds.x + bounds.width * 0.5f)) / radiusX;
			float dy = (y - (bounds.y + bounds.height * 0.5f)) / radiusY;
			return dx * dx + dy * dy <= 1f;
		}

		return x >= bounds.xMin && x < bounds.xMax && y >= bounds.yMin && y < bounds.yMax;
	}

	private void Fire(string interactionType)
	{
		GUIEd_Object editorObject = _editorObject;
		editorObject.ObjectStateChanged(interactionType);

		SignalSender signals = null;
		GUIEd_Event[] events = null;
		switch (interactionType)
		{
			case "Over":
				signals = editorObject.onOverSignals;
				events = editorObject.onOverEvents;
				break;

			case "Leave":
				signals = editorObject.onLeaveSignals;
				events = editorObject.onLeaveEvents;
				break;

			case "Press":
				signals = editorObject.onPressSignals;
				events = editorObject.onPressEvents;
				break;

			case "Held":
				signals = editorObject.onHeldSignals;
				events = editorObject.onHeldEvents;
				break;

			case "Release":
				signals = editorObject.onReleaseSignals;
				events = editorObject.onReleaseEvents;
				break;
		}

		if (signals != null)
		{
			signals.SendSignals(editorObject);
		}

		if (events == null)
		{
			return;
		}

		GUIObject owner = getParent() as GUIObject;
		GUIScreenDock dock = owner != null ? owner.Screen : null;
		GameObject screenObject = dock != null && dock.MonoScreen != null ? dock.MonoScreen.gameObject : null;
		foreach (GUIEd_Event ev in events)
		{
			if (ev != null)
			{
				ev.Send(editorObject, screenObject);
			}
		}
	}

	private string GetOwnerName()
	{
		Neuron owner = getParent();
		return owner != null ? owner.getName() : getName();
	}
	#endregion
}
