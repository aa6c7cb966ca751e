using UnityEngine;

// The corner colours of a GUI object, read from and written to its GUIEd_Object; the stand-in shades nothing with them.
public class GUIVertexColours
{
	#region Private Variables
	private GUIEd_Object _monoObject;

	// used when there is no GUIEd_Object
	private Color _topLeft = Color.white;
	private Color _topRight = Color.white;
	private Color _bottomLeft = Color.white;
	private Color _bottomRight = Color.white;
	#endregion

	#region Constructors
	public GUIVertexColours(GUIEd_Object monoObject)
	{
		_monoObject = monoObject;
	}
	#endregion

	#region Properties
	public Color topLeft
	{
		get { return _monoObject != null ? _monoObject.topLeft : _topLeft; }
		set
		{
			if (_monoObject != null)
			{
				_monoObject.topLeft = value;
			}
			_topLeft = value;
		}
	}

	public Color topRight
	{
		get { return _monoObject != null ? _monoObject.topRight : _topRight; }
		set
		{
			if (_monoObject != null)
			{
				_monoObject.topRight = value;
			}
			_topRight = value;
		}
	}

	public Color bottomLeft
	{
		get { return _monoObject != null ? _monoObject.bottomLeft : _bottomLeft; }
		set
		{
			if (_monoObject != null)
			{
				_monoObject.bottomLeft = value;
			}
			_bottomLeft = value;
		}
	}

	public Color bottomRight
	{
		get { return _monoObject != null ? _monoObject.bottomRight : _bottomRight; }
		set
		{
			if (_monoObject != null)
			{
				_monoObject.bottomRight = value;
			}
			_bottomRight = value;
		}
	}

	// The alpha of the top left corner; setting it sets all four corners' alpha.
	public float alpha
	{
		get { return topLeft.a; }
		set
		{
			topLeft = WithAlpha(topLeft, value);
			topRight = WithAlpha(topRight, value);
			bottomLeft = WithAlpha(bottomLeft, value);
			bottomRight = WithAlpha(bottomRight, value);
		}
	}
	#endregion

	#region Private Methods
	private static Color WithAlpha(Color colour, float alpha)
	{
		colour.a = alpha;
		return colour;
	}
	#endregion
}
