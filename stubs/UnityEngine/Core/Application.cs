// Stand-in for UnityEngine.Application (Unity engine): a standalone player; there is no web page and no scene file: the host
// builds the objects of the scenes it was told of (UnityHost.Scenes).
namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback _logCallback;
		internal static RuntimePlatform _platform = RuntimePlatform.LinuxPlayer;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static RuntimePlatform platform { get { return _platform; } }
		public static int targetFrameRate { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		public static void RegisterLogCallback(LogCallback handler)
		{
			_logCallback = handler;
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			// a web player calls the page's script; a standalone player has no page
		}

		public static void OpenURL(string url)
		{
			System.Console.WriteLine("Application::OpenURL - " + url);
		}

		// the additive scenes are scenes of the editor project, which the stand-in doesn't have: the load completes with nothing added
		public static void LoadLevelAdditive(string name)
		{
			Debug.Log("Application::LoadLevelAdditive - no scene data for " + name);
		}

		// at the end of the frame the scene's objects go, but for those kept by DontDestroyOnLoad, and the host builds the level's
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return UnityHost.LoadLevel(levelName);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			LoadLevelAdditive(levelName);
			AsyncOperation operation = new AsyncOperation();
			operation._isDone = true;
			return operation;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}
}
