using System.Collections.Generic;
using UnityEngine;

// A texture atlas: the texture and its map, which names the atlas's images one a line (the first word of each
// line); an object's texturePackIndex indexes these names. A missing texture draws blank.
public class TexturePack : UnityEngine.Object
{
	#region Public Variables
	public TextAsset map;
	public Texture texture;
	#endregion

	#region Private Variables
	private string[] _names = null;
	#endregion

	#region Public Methods
	// Reads the map; false when there is none or it names no image.
	public bool Init()
	{
		List<string> names = new List<string>();
		if (map != null)
		{
			foreach (string line in map.text.Split('\n'))
			{
				string[] words = line.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (words.Length > 0)
				{
					names.Add(words[0]);
				}
			}
		}
		_names = names.ToArray();
		return _names.Length > 0;
	}

	public string[] GetNames()
	{
		if (_names == null)
		{
			Init();
		}
		return _names;
	}
	#endregion
}
