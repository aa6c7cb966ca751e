using UnityEngine;

// The bounds of a GUI object as authored: offsets and size in their own units (pixels or fractions of the parent),
// read from and written to the GUIEd_Object's fields. GUIObject turns them into screen bounds.
public class GUIRect
{
	#region Private Variables
	private GUIEd_Object _monoObject;
	private Rect _rect;

	// used when there is no GUIEd_Object (an object built from XML alone)
	private float _xoffset = 0f;
	private float _yoffset = 0f;
	private float _width = 100f;
	private float _height = 100f;
	#endregion

	#region Constructors
	public GUIRect(GUIEd_Object monoObject)
	{
		_monoObject = monoObject;
		UpdateRect();
	}
	#endregion

	#region Properties
	public float xoffset
	{
		get { return _monoObject != null ? _monoObject.xoffset : _xoffset; }
		set
		{
			if (_monoObject != null)
			{
				_monoObject.xoffset = value;
			}
			_xoffset = value;
			UpdateRect();
		}
	}

	public float yoffset
	{
		get { return _monoObject != null ? _monoObject.yoffset : _yoffset; }
		set
		{
			if (_monoObject != null)
			{
				_monoObject.yoffset = value;
			}
			_yoffset = value;
			UpdateRect();
		}
	}

	public float width
	{
		get { return _monoObject != null ? _monoObject.width : _width; }
		set
		{
			if (_monoObject != null)
			{
				_monoObject.width = value;
			}
			_width = value;
			UpdateRect();
		}
	}

	public float height
	{
		get { return _monoObject != null ? _monoObject.height : _height; }
		set
		{
			if (_monoObject != null)
			{
				_monoObject.height = value;
			}
			_height = value;
			UpdateRect();
		}
	}

	// The raw values, before units and anchors are applied.
	public Rect rect
	{
		get { return _rect; }
	}
	#endregion

	#region Public Methods
	public void UpdateRect()
	{
		_rect = new Rect(xoffset, yoffset, width, height);
	}
	#endregion
}
