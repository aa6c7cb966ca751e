// Stand-in for UnityEngine.Mesh (Unity engine): keeps the triangle indices and normals it is given; nothing draws it.
namespace UnityEngine
{
	public class Mesh : Object
	{
		#region -variables
		private int[] _triangles = new int[0];
		private Vector3[] _normals = new Vector3[0];
		#endregion

		#region Properties
		/// <summary>
		/// The same array is kept and returned, where Unity copies it on get and on set.
		/// </summary>
		public int[] triangles
		{
			get { return _triangles; }
			set { _triangles = value ?? new int[0]; }
		}

		public Vector3[] normals
		{
			get { return _normals; }
			set { _normals = value ?? new Vector3[0]; }
		}
		#endregion
	}
}
