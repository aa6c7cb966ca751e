using System.Collections.Generic;
using DeepThought;
using UnityEngine;

// The GUI's renderer facade (node "GUIRenderFacade" of the application tree): it owns the GUI cameras, by name
// ("gui00"). The stand-in draws nothing: a camera only keeps whether it is enabled, and Refresh has nothing to redraw.
public class GUIRenderFacade : NeuronEx
{
	#region Private Variables
	private Dictionary<string, Camera> _cameras = new Dictionary<string, Camera>();
	#endregion

	#region Constructors
	public GUIRenderFacade(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
		Facades<GUIRenderFacade>.Register(this);
	}
	#endregion

	#region Public Methods
	// The camera of that name, made on first use (and again if its object was destroyed).
	public Camera GetCamera(string cameraName)
	{
		Camera guiCamera;
		if (!_cameras.TryGetValue(cameraName, out guiCamera) || guiCamera == null)
		{
			GameObject cameraObject = new GameObject(cameraName);
			guiCamera = cameraObject.AddComponent<Camera>();
			_cameras[cameraName] = guiCamera;
		}
		return guiCamera;
	}

	public void Refresh()
	{
	}
	#endregion
}
