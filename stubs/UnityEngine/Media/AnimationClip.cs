// Stand-in for UnityEngine.AnimationClip (Unity engine): an animation asset known by its name and length; it holds no curves.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationClip()
		{
		}

		// seconds; a placeholder clip has no curves, so no length
		public float length
		{
			// Always 0, unlike Unity, so Animation stops a Once state on its first frame.
			get { return 0.0f; }
		}
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		ClampForever = 8
	}
}
