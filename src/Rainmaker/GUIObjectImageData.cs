using UnityEngine;

// The image of a GUI object: a texture or an entry of a texture pack, shown on a quad. The stand-in keeps the quad's
// object, its renderer and material and the name of the image; a missing texture leaves a blank quad.
public class GUIObjectImageData
{
	#region Enums
	public enum Fitting
	{
		FIT
	}

	public enum Anchor
	{
		Center
	}
	#endregion

	#region Constants
	private const string IMAGE_OBJECT_SUFFIX = "_image";
	private const string ALPHA_PROPERTY = "_Alpha";
	#endregion

	#region Public Variables
	// Set while a GUIEd_Object rebuilds its object, so that every image refreshes in full.
	public static bool FullRefreshMode = false;
	#endregion

	#region Internal Variables
	// The quad the image is drawn on.
	internal GameObject _imageGameObject = null;
	#endregion

	#region Private Variables
	private GUIObject _owner;
	private string _imageName = string.Empty;
	private bool _active = true;
	private float _alphaInShader = 1f;
	#endregion

	#region Constructors
	public GUIObjectImageData(GUIObject owner)
	{
		_owner = owner;
	}
	#endregion

	#region Properties
	public bool active
	{
		get { return _active; }
		set
		{
			_active = value;
			// The value is kept even with no quad yet; Refresh applies it once the quad exists.
			if (_imageGameObject != null)
			{
				_imageGameObject.renderer.enabled = value;
			}
		}
	}

	public float alphaInShader
	{
		get { return _alphaInShader; }
		set
		{
			// Kept for a quad made later; Refresh pushes it into the material.
			_alphaInShader = value;
			if (_imageGameObject != null)
			{
				_imageGameObject.renderer.material.SetFloat(ALPHA_PROPERTY, value);
			}
		}
	}
	#endregion

	#region Public Methods
	public bool Initialise(bool editor)
	{
		GUIEd_Object monoObject = _owner.monoObject;
		if (monoObject == null)
		{
			Debug.LogWarning("GUIObjectImageData::Initialise - '" + _owner.getName() + "' has no GUIEd_Object to take its image from");
			// Without a GUIEd_Object there is nothing to parent the quad to, so no quad is made
			// and the caller gets false.
			return false;
		}

		if (_imageGameObject == null)
		{
			_imageGameObject = new GameObject(monoObject.name + IMAGE_OBJECT_SUFFIX);
			// Created once and kept on later calls, so calling Initialise again only refreshes the
			// same quad.
			_imageGameObject.transform.parent = monoObject.transform;
			_imageGameObject.AddComponent<MeshRenderer>();
		}
		Refresh();
		return true;
	}

	public void Deinitialise()
	{
		if (_imageGameObject != null)
		{
			// Reading renderer.material gives this renderer its own material instance, which
			// outlives the GameObject unless destroyed as well.
			Object.Destroy(_imageGameObject.renderer.material);
			Object.Destroy(_imageGameObject);
			_imageGameObject = null;
		}
	}

	public void OnChange(string changePath)
	{
		// Only these paths change which image is shown; any other path is ignored.
		switch (changePath)
		{
			case "image":
			case "pack":
			case "packimage":
			case "texturePackIndex":
				Refresh();
				break;
		}
	}

	public void Refresh()
	{
		_imageName = GetImageName();
		if (_imageGameObject != null)
		{
			Material material = _imageGameObject.renderer.material;
			// Refresh reapplies the stored alpha and visibility, so values set before Initialise
			// still take effect.
			material.name = _imageName;
			material.SetFloat(ALPHA_PROPERTY, _alphaInShader);
			_imageGameObject.renderer.enabled = _active;
		}
	}
	#endregion

	#region Private Methods
	// The texture's name, else the pack entry's; empty when neither can be had (a blank quad).
	private string GetImageName()
	{
		GUIEd_Object monoObject = _owner.monoObject;
		if (monoObject == null)
		{
			return string.Empty;
		}
		// A texture wins over a pack entry when both are set.
		if (monoObject.image != null)
		{
			return monoObject.image.name;
		}
		if (monoObject.texturePack != null)
		{
			string[] names = monoObject.texturePack.GetNames();
			int index = (int)monoObject.texturePackIndex;
			// An index outside the pack, e.g. 3 on a pack of three names, gives an empty name
			// rather than throwing.
			if (index >= 0 && index < names.Length)
			{
				return names[index];
			}
		}
		return string.Empty;
	}
	#endregion
}
