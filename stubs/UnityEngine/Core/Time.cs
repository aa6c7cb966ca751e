// Stand-in for UnityEngine.Time (Unity engine): the host's frame clock.
namespace UnityEngine
{
	public static class Time
	{
		internal static float _time;
		internal static float _deltaTime;
		internal static float _fixedTime;
		internal static float _realtime;
		internal static int _frameCount;
		private static float _timeScale = 1.0f;
		private static float _fixedDeltaTime = 0.02f;

		public static float time { get { return _time; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float fixedTime { get { return _fixedTime; } }
		/// <summary>
		/// Advances by the host's fixed frame length here; Unity reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return _realtime; } }
		public static int frameCount { get { return _frameCount; } }

		public static float fixedDeltaTime
		{
			get { return _fixedDeltaTime; }
			set { _fixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = Mathf.Max(0.0f, value); }
		}

		internal static void Reset()
		{
			_time = _deltaTime = _fixedTime = _realtime = 0.0f;
			_frameCount = 0;
			_timeScale = 1.0f;
			_fixedDeltaTime = 0.02f;
		}
	}
}
