// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers, and the game's layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// Unity's built-in layers, then the project's own from 8 up; -1 for an unknown name.
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Water": return 4;
				case "UI": return 5;
				case "Player": return 8;
				case "Floor": return 9;
				case "InvisibleWalls": return 10;
				default: return -1;
			}
		}
	}
}
