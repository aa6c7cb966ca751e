// Stand-in for UnityEngine.AnimationClip (Unity engine): an animation asset known by its name and length; it holds no curves.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		#region -variables
		private float _length;
		#endregion

		public AnimationClip()
		{
		}

		internal AnimationClip(string name, float length)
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

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}
}
