// The anchoring of a GUI object, read from its GUIEd_Object: anchored on both sides of an axis, the axis follows its
// anchor mode; anchored right or bottom only, the offset counts from that side.
public class GUIAnchor : IGUIAnchor
{
	#region Enums
	// WIDTH (the default) locks nothing; Horizontal makes the width follow the height, Vertical the height follow the width.
	public enum LockAspect
	{
		WIDTH,
		Horizontal,
		Vertical
	}
	#endregion

	#region Private Variables
	private GUIEd_Object _monoObject;
	#endregion

	#region Constructors
	public GUIAnchor(GUIEd_Object monoObject)
	{
		_monoObject = monoObject;
	}
	#endregion

	#region Properties
	public bool horizontal
	{
		get { return _monoObject != null && _monoObject.left && _monoObject.right; }
	}

	public bool vertical
	{
		get { return _monoObject != null && _monoObject.top && _monoObject.bottom; }
	}

	public bool right
	{
		get { return _monoObject != null && _monoObject.right; }
	}

	public bool bottom
	{
		get { return _monoObject != null && _monoObject.bottom; }
	}

	public AnchorMode anchorModeH
	{
		get { return _monoObject != null ? _monoObject.anchorModeH : AnchorMode.None; }
	}

	public AnchorMode anchorModeV
	{
		get { return _monoObject != null ? _monoObject.anchorModeV : AnchorMode.None; }
	}

	public LockAspect lockaspect
	{
		get { return _monoObject != null ? _monoObject.lockaspect : LockAspect.WIDTH; }
	}

	public float lockratio
	{
		get { return _monoObject != null ? _monoObject.lockratio : 1f; }
	}
	#endregion
}
