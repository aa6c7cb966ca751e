// Stand-in for UnityEngine.Screen (Unity engine): the size of a window that nothing draws into.
namespace UnityEngine
{
	public static class Screen
	{
		internal static int _width = 1024;
		internal static int _height = 768;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }

		public static Resolution[] resolutions
		{
			// Only the current size here; Unity lists the display's supported resolutions.
			get { return new Resolution[] { new Resolution { width = _width, height = _height } }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			_width = width;
			_height = height;
			fullScreen = fullscreen;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}
}
