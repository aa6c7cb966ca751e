using System;
using UnityEngine;

// A font asset: one bitmap font description (BMFont text) per font set, e.g. per script or language group.
public class FontPack : UnityEngine.Object
{
	#region Classes
	[Serializable]
	public class FontSet
	{
		public TextAsset font;
	}
	#endregion

	#region Public Variables
	public FontSet[] fontsets = new FontSet[0];
	#endregion
}
