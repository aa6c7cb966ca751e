// Stand-in for UnityEngine.Animation (Unity engine, legacy animation): keeps its clips' states and moves their time on each frame; poses nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		#region -variables
		public bool playAutomatically = true;
		private readonly List<AnimationState> _states = new List<AnimationState>();
		private readonly List<int> _syncedLayers = new List<int>();
		#endregion

		#region -states
		// null for a name that has no clip, as in Unity
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in _states)
				{
					if (state.name == name)
					{
						return state;
					}
				}
				return null;
			}
		}

		// a clip under a new name replaces the state of that name; a null clip makes a state of length 0
		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old = this[newName];
			if (old != null)
			{
				_states.Remove(old);
			}
			_states.Add(new AnimationState(clip, newName));
		}
		#endregion

		#region -playback
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				return false;
			}
			foreach (AnimationState other in _states)
			{
				if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer))
				{
					other.Stop();
				}
			}
			state.enabled = true;
			state.weight = 1.0f;
			return true;
		}

		// the old form of Play: Stop stops all the others, Queue and Mix play alongside them
		public bool Play(string animation, AnimationPlayMode mode)
		{
			if (mode == AnimationPlayMode.Stop)
			{
				return Play(animation, PlayMode.StopAll);
			}
			return BlendState(animation, 1.0f, 0.0f);
		}

		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				return;
			}
			foreach (AnimationState other in _states)
			{
				if (other != state && other.enabled && (mode == PlayMode.StopAll || other.layer == state.layer))
				{
					other.FadeTo(0.0f, fadeLength, true);
				}
			}
			state.enabled = true;
			state.FadeTo(1.0f, fadeLength, false);
		}

		public void Blend(string animation, float targetWeight = 1.0f, float fadeLength = 0.3f)
		{
			BlendState(animation, targetWeight, fadeLength);
		}

		private bool BlendState(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				return false;
			}
			state.enabled = true;
			state.FadeTo(targetWeight, fadeLength, false);
			return true;
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public void Stop()
		{
			foreach (AnimationState state in _states)
			{
				state.Stop();
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.Stop();
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in _states)
			{
				state.time = 0.0f;
			}
		}

		// the states of a synced layer keep the same normalized time, at the speed of their weighted mean length
		public void SyncLayer(int layer)
		{
			if (!_syncedLayers.Contains(layer))
			{
				_syncedLayers.Add(layer);
			}
		}
		#endregion

		#region -frames
		// called by the host once a frame: fades move on, enabled states' time moves by deltaTime * speed, and a
		// Once (or Default) state stops at its end; Loop and ClampForever states run on past it
		internal void AdvanceFrame(float deltaTime)
		{
			foreach (AnimationState state in _states.ToArray())
			{
				if (!state.enabled || !state.StepFade(deltaTime))
				{
					continue;
				}
				state.time += deltaTime * state.speed * SyncFactor(state);
				// Default is handled as Once here, while in Unity it means the wrap mode set on
				// the clip or on the Animation, which may loop.
				if (state.wrapMode == WrapMode.Once || state.wrapMode == WrapMode.Default)
				{
					if (state.length <= 0.0f || (state.speed >= 0.0f ? state.time >= state.length : state.time <= 0.0f))
					{
						state.Stop();
					}
				}
			}
		}

		private float SyncFactor(AnimationState state)
		{
			if (state.length <= 0.0f || !_syncedLayers.Contains(state.layer))
			{
				return 1.0f;
			}
			float weights = 0.0f;
			float weightedLength = 0.0f;
			foreach (AnimationState other in _states)
			{
				if (other.enabled && other.layer == state.layer && other.weight > 0.0f && other.length > 0.0f)
				{
					weights += other.weight;
					weightedLength += other.weight * other.length;
				}
			}
			return weights > 0.0f ? state.length / (weightedLength / weights) : 1.0f;
		}

		private AnimationState Find(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
			}
			return state;
		}
		#endregion
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum AnimationPlayMode
	{
		Stop = 0,
		Queue = 1,
		Mix = 2
	}
}
