using System.Security;
using DeepThought;
using UnityEngine;

// The root object of a screen (a prefab in Unity, or a view file here): its children's GUIEd_Objects are the screen's
// elements. On Start it makes its dock, named after the object (the flow location), hands it to GUILayoutFacade
// (which hides the object until the flow shows it) and makes the GUIObjects of its elements under it, so that their
// neuron paths mirror the transform names ("navBtnsHolder/audioBtn").
public class GUIEd_Screen : MonoBehaviour
{
	#region Enums
	public enum EditorDrawStyle
	{
		BoxCross,
		Ellipse
	}
	#endregion

	#region Constants
	private const string CLONE_SUFFIX = "(Clone)";
	private const string GUI_CAMERA_NAME = "gui00";
	#endregion

	#region Public Variables
	// solo: the other docks go off when it comes on; overlay: it shows over the previous one; modal: the one under it
	// stops taking input.
	public bool solo = true;
	public bool overlay = false;
	public bool modal = false;
	#endregion

	#region Private Variables
	private GUIScreenDock _dock = null;
	#endregion

	#region Properties
	public bool isActive
	{
		get { return _dock != null && _dock.active; }
	}
	#endregion

	#region Unity Methods
	// the dock lives in the application tree, which outlives a level load: so does the screen
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		CreateDock();
	}

	// The layout may come after the screen (the screen's Start ran first): the dock is made as soon as it is there.
	private void Update()
	{
		if (_dock == null && Facades<GUILayoutFacade>.Instance != null)
		{
			CreateDock();
		}
	}
	#endregion

	#region Public Methods
	public GUIEd_Object GetGUIObject(string path)
	{
		Transform child = transform.Find(path);
		if (child == null)
		{
			return null;
		}
		return child.gameObject.GetComponent<GUIEd_Object>();
	}

	// Applies the elements' values to their GUIObjects again (after the screen size changed).
	public void Refresh()
	{
		if (_dock == null)
		{
			return;
		}
		RefreshChildren(transform, _dock, GetGUICamera());
	}

	// The texts of the screen look their ids up again.
	public void SendRefreshMessage()
	{
		if (_dock != null)
		{
			_dock.message(Extensions.CreateMessage("refreshText", "down"));
		}
	}

	// Editor only: the stand-in has no scene view to draw in.
	public static void DrawGizmos(Camera guiCamera, Rect rect, Color colour, EditorDrawStyle drawStyle, float ellipsePercent)
	{
	}
	#endregion

	#region Private Methods
	private void CreateDock()
	{
		if (_dock != null)
		{
			return;
		}

		GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
		if (layout == null)
		{
			Debug.LogWarning("GUIEd_Screen::CreateDock - no GUILayoutFacade yet for '" + name + "', the dock waits for it");
			return;
		}

		string dockName = name.EndsWith(CLONE_SUFFIX) ? name.Substring(0, name.Length - CLONE_SUFFIX.Length) : name;
		string xml = string.Format("<dock name=\"{0}\" solo=\"{1}\" overlay=\"{2}\" modal=\"{3}\"/>", SecurityElement.Escape(dockName), Flag(solo), Flag(overlay), Flag(modal));
		_dock = Neuron.generate(xml, this) as GUIScreenDock;
		if (_dock == null)
		{
			Debug.LogError("GUIEd_Screen::CreateDock - could not make the dock '" + dockName + "'; is GUILayoutFacade.StaticInitialise called?");
			return;
		}

		layout.AddScreenDock(_dock);
		RefreshChildren(transform, _dock, GetGUICamera());
	}

	// Depth first: an element's GUIObject is made under its parent element's, or under the dock at the top.
	private static void RefreshChildren(Transform parentTransform, Neuron parent, Camera guiCamera)
	{
		foreach (Transform child in parentTransform)
		{
			Neuron childParent = parent;
			GUIEd_Object element = child.gameObject.GetComponent<GUIEd_Object>();
			if (element != null)
			{
				element.Refresh(guiCamera, parent);
				if (element._object != null)
				{
					childParent = element._object;
				}
			}
			RefreshChildren(child, childParent, guiCamera);
		}
	}

	private static Camera GetGUICamera()
	{
		GUIRenderFacade renderFacade = Facades<GUIRenderFacade>.Instance;
		return renderFacade != null ? renderFacade.GetCamera(GUI_CAMERA_NAME) : null;
	}

	private static string Flag(bool value)
	{
		return value ? "true" : "false";
	}
	#endregion
}
