// Stand-in for UnityEngine.Renderer (Unity engine): keeps whether it is enabled and its material; draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		#region -variables
		public bool enabled = true;
		private Material _material;
		#endregion

		#region Properties
		// Unity always hands back a material here, so a renderer without one makes a blank one on first use
		public Material material
		{
			get
			{
				if (_material == null)
				{
					_material = new Material();
				}
				return _material;
			}
			set { _material = value; }
		}
		#endregion
	}
}
