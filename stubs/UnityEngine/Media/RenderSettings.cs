// Stand-in for UnityEngine.RenderSettings (Unity engine): the scene's fog settings, kept and never rendered.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog;
		public static float fogDensity = 0.01f;
	}
}
