// Stand-in for UnityEngine.ThreadPriority (Unity engine): the priority asked of background loads and downloads; kept only.
namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}
}
