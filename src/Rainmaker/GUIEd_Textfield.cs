using UnityEngine;

// A text entry field on a screen; handlers that take a GUIEd_Textfield read what was typed from Text.
public class GUIEd_Textfield : MonoBehaviour
{
	#region Public Variables
	public string text = string.Empty;
	#endregion

	#region Properties
	public string Text
	{
		get { return text; }
	}
	#endregion
}
