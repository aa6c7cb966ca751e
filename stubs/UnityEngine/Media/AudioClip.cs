// Stand-in for UnityEngine.AudioClip (Unity engine): a sound asset known by its name and length; it holds no samples.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		#region -variables
		private float _length;
		#endregion

		internal AudioClip()
		{
		}

		internal AudioClip(string name, float length)
		{
			this.name = name;
			_length = length;
		}

		#region Properties
		// seconds
		public float length
		{
			get { return _length; }
		}
		#endregion
	}
}
