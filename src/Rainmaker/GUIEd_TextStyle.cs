using UnityEngine;

// The inspector side of a text style: holds the style that GUI objects refer to.
public class GUIEd_TextStyle : MonoBehaviour
{
	#region Public Variables
	public GUITextStyle _style;
	#endregion

	#region Public Methods
	// Makes sure the style exists; an authored style is kept, forced or not.
	public void Refresh(bool force)
	{
		// Only a missing style is created, so an existing one is never replaced.
		if (_style == null)
		{
			_style = new GUITextStyle();
		}
	}
	#endregion
}
