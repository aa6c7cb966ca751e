// Stand-in for UnityEngine.Texture (Unity engine): an image asset known by its name; it holds no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal Texture()
		{
		}

		internal Texture(string name)
		{
			this.name = name;
		}
	}
}
