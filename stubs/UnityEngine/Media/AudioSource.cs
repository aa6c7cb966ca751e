// Stand-in for UnityEngine.AudioSource (Unity engine): keeps its state, plays no sound.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		#region -variables
		public AudioClip clip;
		public float volume = 1.0f;
		public bool mute;
		public bool loop;
		private bool _playing;
		private float _startTime;
		#endregion

		#region Properties
		// true from Play until Stop, or until the clip's length has gone by when it does not loop
		public bool isPlaying
		{
			get
			{
				if (!_playing || clip == null)
				{
					return false;
				}
				if (!loop && Time.realtimeSinceStartup - _startTime >= clip.length)
				{
					_playing = false;
				}
				return _playing;
			}
		}
		#endregion

		#region -playback
		// as in Unity, a source without a clip does not start
		public void Play()
		{
			_playing = clip != null;
			_startTime = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			_playing = false;
		}
		#endregion
	}
}
