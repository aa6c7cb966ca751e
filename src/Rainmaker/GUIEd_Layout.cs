using UnityEngine;

// The layout settings object of the editor: the font packs that older objects' plain fonts are upgraded to.
public class GUIEd_Layout : MonoBehaviour
{
	#region Public Variables
	public FontPack[] fonts = new FontPack[0];
	#endregion

	#region Private Variables
	private static GUIEd_Layout _instance = null;
	#endregion

	#region Properties
	public static GUIEd_Layout Instance
	{
		get { return _instance; }
	}
	#endregion

	#region Unity Methods
	private void Awake()
	{
		_instance = this;
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
	#endregion
}
