using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

// The text of a GUI object: its GUIEd_Object's textid, localised through the strings file in Resources.
// Only the text itself is real; the stand-in builds no glyph mesh, so bounds and character positions are spread
// evenly over the object's screen bounds.
public class GUIObjectTextData
{
	#region Enums
	public enum Alignment
	{
		Left
	}

	public enum Anchor
	{
		Top
	}

	public enum Fitting
	{
		FIT_SMALLER
	}
	#endregion

	#region Constants
	// Resources/Strings.xml: <strings><s id="WIN">You win!</s></strings>. An id with no entry shows as it is.
	private const string STRINGS_RESOURCE = "Strings";
	private const string STRING_ELEMENT = "s";
	private const string ID_ATTRIBUTE = "id";
	private const char ROOT_SEPARATOR = '/';
	#endregion

	#region Internal Variables
	// The localised text of the current id; null forces a new lookup.
	internal string _locNode = null;
	#endregion

	#region Private Variables
	private static Dictionary<string, string> _strings = null;
	private static bool _missingStringsReported = false;

	private GUIObject _owner;
	private string _locId = null;
	private string _text = string.Empty;
	private bool _active = true;
	private float _alphaInShader = 1f;
	#endregion

	#region Constructors
	public GUIObjectTextData(GUIObject owner)
	{
		_owner = owner;
	}
	#endregion

	#region Properties
	public bool active
	{
		get { return _active; }
		set { _active = value; }
	}

	public float alphaInShader
	{
		get { return _alphaInShader; }
		set { _alphaInShader = value; }
	}

	// The number of characters shown since the last refresh.
	public int textLength
	{
		get { return _text.Length; }
	}

	public Rect TextBounds
	{
		get { return _owner.screenBounds; }
	}
	#endregion

	#region Public Methods
	public bool Initialise()
	{
		if (_owner.monoObject == null)
		{
			Debug.LogWarning("GUIObjectTextData::Initialise - '" + _owner.getName() + "' has no GUIEd_Object to take its text from");
			return false;
		}
		_locNode = null;
		Refresh(true);
		return true;
	}

	public void Deinitialise()
	{
		_locNode = null;
		_text = string.Empty;
	}

	public void OnChange(string changePath)
	{
		if (changePath.StartsWith("textid"))
		{
			_locNode = null;
		}
	}

	public void Refresh(bool force)
	{
		if (force)
		{
			_locNode = null;
		}
		_text = GetLocalisedText();
	}

	// The text for the GUIEd_Object's textid: its entry under overrideLocalisationRoot ("root/id"), else its own entry, else the id itself.
	public string GetLocalisedText()
	{
		GUIEd_Object monoObject = _owner.monoObject;
		string id = monoObject != null ? monoObject.textid : null;
		if (_locNode == null || id != _locId)
		{
			_locId = id;
			_locNode = Localise(id, monoObject != null ? monoObject.overrideLocalisationRoot : null);
		}
		return _locNode;
	}

	public Vector2 GetCharacterPosition(int index)
	{
		Rect bounds = TextBounds;
		if (_text.Length == 0)
		{
			return new Vector2(bounds.x, bounds.y);
		}
		return new Vector2(bounds.x + bounds.width * index / _text.Length, bounds.y);
	}

	public int GetCharacterWidth(int index)
	{
		if (index < 0 || index >= _text.Length)
		{
			return 0;
		}
		return Mathf.FloorToInt(TextBounds.width / _text.Length);
	}

	public void OnDrawGizmos(Camera guiCamera)
	{
	}
	#endregion

	#region Private Methods
	private static string Localise(string id, string root)
	{
		if (string.IsNullOrEmpty(id))
		{
			return string.Empty;
		}

		Dictionary<string, string> strings = GetStrings();
		string text;
		if (!string.IsNullOrEmpty(root) && strings.TryGetValue(root + ROOT_SEPARATOR + id, out text))
		{
			return text;
		}
		if (strings.TryGetValue(id, out text))
		{
			return text;
		}
		return id;
	}

	// Loaded once from Resources; while the file can't be found, every id shows as it is and the next lookup tries again.
	private static Dictionary<string, string> GetStrings()
	{
		if (_strings != null)
		{
			return _strings;
		}

		TextAsset asset = Resources.Load(STRINGS_RESOURCE) as TextAsset;
		if (asset == null)
		{
			if (!_missingStringsReported)
			{
				_missingStringsReported = true;
				Debug.LogWarning("GUIObjectTextData::GetStrings - no '" + STRINGS_RESOURCE + "' text asset in Resources, text ids show as they are");
			}
			return new Dictionary<string, string>();
		}

		Dictionary<string, string> strings = new Dictionary<string, string>();
		try
		{
			foreach (XElement element in XDocument.Parse(asset.text).Root.Descendants(STRING_ELEMENT))
			{
				XAttribute id = element.Attribute(ID_ATTRIBUTE);
				if (id != null)
				{
					strings[id.Value] = element.Value;
				}
			}
		}
		catch (XmlException e)
		{
			Debug.LogError("GUIObjectTextData::GetStrings - bad XML in '" + STRINGS_RESOURCE + "': " + e.Message);
		}
		_strings = strings;
		return _strings;
	}
	#endregion
}
