// Stand-in for UnityEngine.AnimationState (Unity engine): one clip's playing state in an Animation (time, speed, weight, layer); poses nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationState
	{
		#region -variables
		public bool enabled;
		public float time;
		public float speed = 1.0f;
		public int layer;
		public WrapMode wrapMode = WrapMode.Default;
		public AnimationBlendMode blendMode = AnimationBlendMode.Blend;
		private float _weight;
		private readonly string _name;
		private readonly AnimationClip _clip;
		private readonly List<Transform> _mixingTransforms = new List<Transform>();

		// a fade started by CrossFade or Blend: the weight moves to _fadeTarget at _fadeRate a second
		internal float _fadeTarget;
		internal float _fadeRate;
		internal bool _stopWhenFaded;
		#endregion

		// clip may be null: the state then exists with length 0
		internal AnimationState(AnimationClip clip, string name)
		{
			_clip = clip;
			_name = name;
		}

		#region Properties
		public AnimationClip clip
		{
			get { return _clip; }
		}

		// setting the weight stops any fade
		public float weight
		{
			get { return _weight; }
			set
			{
				_weight = value;
				_fadeRate = 0.0f;
			}
		}

		// time over length: 0 at the start, 1 at the end, more once a looping or clamped state runs past it
		public float normalizedTime
		{
			get { return length > 0.0f ? time / length : 0.0f; }
			set { time = value * length; }
		}

		internal string name
		{
			get { return _name; }
		}

		internal float length
		{
			get { return _clip != null ? _clip.length : 0.0f; }
		}
		#endregion

		/// <summary>
		/// recursive is ignored and the list is only kept, while Unity also adds the children of
		/// mix when recursive is true.
		/// </summary>
		public void AddMixingTransform(Transform mix, bool recursive = true)
		{
			if (mix != null && !_mixingTransforms.Contains(mix))
			{
				_mixingTransforms.Add(mix);
			}
		}

		#region -internal
		internal void Stop()
		{
			enabled = false;
			time = 0.0f;
			_fadeRate = 0.0f;
		}

		internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
		{
			_stopWhenFaded = stopWhenFaded;
			if (fadeLength <= 0.0f)
			{
				weight = target;
				if (stopWhenFaded && target <= 0.0f)
				{
					Stop();
				}
				return;
			}
			_fadeTarget = target;
			_fadeRate = 1.0f / fadeLength;
		}

		// moves the fade on; false when the state stopped at the end of a fade out
		internal bool StepFade(float deltaTime)
		{
			if (_fadeRate <= 0.0f)
			{
				return true;
			}
			float step = _fadeRate * deltaTime;
			if (Math.Abs(_fadeTarget - _weight) <= step)
			{
				_weight = _fadeTarget;
				_fadeRate = 0.0f;
				if (_stopWhenFaded && _weight <= 0.0f)
				{
					Stop();
					return false;
				}
			}
			else
			{
				_weight += _weight < _fadeTarget ? step : -step;
			}
			return true;
		}
		#endregion
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}
}
