// UnityHost: the host-side class of the Unity engine stand-in. It plays the part of the Unity player: it keeps the scene's
// objects, calls the scripts' messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy),
// runs coroutines, steps the plain physics (bodies move by their velocity; trigger overlaps of world bounds), advances
// animations, destroys objects at the end of the frame, and holds the settings of the player (input, screen,
// the PlayerPrefs file). The example and the tests use it; nothing in src/ does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class UnityHost
	{
		#region -variables
		private class Routine
		{
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object waitFor;
			public float resumeAt;
			public Coroutine handle = new Coroutine();
		}

		private static readonly List<GameObject> _scene = new List<GameObject>();
		private static readonly List<Routine> _routines = new List<Routine>();
		private static readonly List<KeyValuePair<float, Object>> _toDestroy = new List<KeyValuePair<float, Object>>();
		private static readonly HashSet<(Collider, Collider)> _overlaps = new HashSet<(Collider, Collider)>();
		private static readonly HashSet<Component> _awoken = new HashSet<Component>();
		private static readonly HashSet<Component> _enabledCalled = new HashSet<Component>();
		private static readonly HashSet<Component> _started = new HashSet<Component>();
		private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		private static bool _inLogCallback;
		private static string _levelToLoad;
		private static AsyncOperation _levelLoad;
		internal static int _suspendAwake;

		// the length of one frame, in seconds of unscaled time
		public static float FrameTime = 1.0f / 30.0f;

		// every line the Debug class writes passes through here, after the console
		public static Action<string, LogType> LogWritten;

		// how to build each scene that the game loads by name, as Unity would load the scene file
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		#endregion

		#region -settings
		public static string PlayerPrefsFile
		{
			get { return PlayerPrefs.FilePath; }
			set { PlayerPrefs.FilePath = value; }
		}

		public static void SetScreenSize(int width, int height)
		{
			Screen._width = width;
			Screen._height = height;
		}

		public static void SetAxis(string axisName, float value)
		{
			Input._axes[axisName] = value;
		}

		// a button, key ("t") or mouse button ("mouse 0") goes down or up; GetButtonDown sees it for the next frame
		public static void SetButton(string name, bool down)
		{
			if (down && Input._held.Add(name))
			{
				Input._pressedThisFrame.Add(name);
			}
			else if (!down)
			{
				Input._held.Remove(name);
			}
		}

		public static void SetMousePosition(Vector3 position)
		{
			Input._mousePosition = position;
		}

		// empties the scene and sets the clock and the input back, for a new run in the same process
		public static void Reset()
		{
			foreach (GameObject go in _scene.ToArray())
			{
				if (go.transform.parent == null)
				{
					DestroyImmediate(go);
				}
			}
			_scene.Clear();
			_routines.Clear();
			_toDestroy.Clear();
			_overlaps.Clear();
			_awoken.Clear();
			_enabledCalled.Clear();
			_started.Clear();
			Scenes.Clear();
			_levelLoad = null;
			Time.Reset();
			Input.ResetInputAxes();
			Input._mousePosition = Vector3.zero;
		}
		#endregion

		#region -frames
		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; ++i)
			{
				RunFrame();
			}
		}

		// runs frames until the condition holds; false if it still doesn't after maxFrames
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; ++i)
			{
				if (condition())
				{
					return true;
				}
				RunFrame();
			}
			return condition();
		}

		public static void RunFrame()
		{
			Time._frameCount++;
			Time._realtime += FrameTime;
			float dt = FrameTime * Time.timeScale;
			Time._time += dt;

			RunStarts();
			// Every due fixed step runs, however many there are; Unity caps the catch-up at
			// Time.maximumDeltaTime.
			while (Time.timeScale > 0.0f && Time._fixedTime + Time.fixedDeltaTime <= Time._time + 0.00001f)
			{
				Time._fixedTime += Time.fixedDeltaTime;
				Time._deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				StepPhysics(Time.fixedDeltaTime);
			}
			Time._deltaTime = dt;
			RunStarts();
			CallAll("Update");
			RunRoutines(false);
			foreach (Animation a in Live<Animation>())
			{
				a.AdvanceFrame(dt);
			}
			CallAll("LateUpdate");
			RunRoutines(true);
			DestroyDue();
			LoadDueLevel();
			Input._pressedThisFrame.Clear();
		}

		// the enabled components of the active objects, in scene order; inactive trees are passed over whole
		private static List<T> Live<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in _scene.ToArray())
			{
				if (go.transform.parent == null)
				{
					Collect(go, found);
				}
			}
			return found;
		}

		private static void Collect<T>(GameObject go, List<T> found) where T : Component
		{
			if (!go._activeSelf || go._destroyed)
			{
				return;
			}
			foreach (Component c in go._components.ToArray())
			{
				if (c is T t && !c._destroyed && (!(c is Behaviour b) || b.enabled))
				{
					found.Add(t);
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				Collect(child.gameObject, found);
			}
		}

		private static void CallAll(string message)
		{
			foreach (MonoBehaviour m in Live<MonoBehaviour>())
			{
				if (m._pRunning && _started.Contains(m) && Messenger.Has(m, message))
				{
					Messenger.Invoke(m, message, null);
				}
			}
		}

		private static void RunStarts()
		{
			foreach (MonoBehaviour m in Live<MonoBehaviour>())
			{
				if (m._pRunning && _awoken.Contains(m) && _started.Add(m))
				{
					IEnumerator routine = Messenger.Invoke(m, "Start", null) as IEnumerator;
					if (routine != null)
					{
						StartCoroutine(m, routine);
					}
				}
			}
		}
		#endregion

		#region -lifecycle
		internal static AsyncOperation LoadLevel(string name)
		{
			_levelToLoad = name;
			_levelLoad = new AsyncOperation();
			return _levelLoad;
		}

		// the level asked for replaces the scene: its objects go, but for those that DontDestroyOnLoad keeps, and the host builds
		// the level's own; with nothing to build the scene is left empty
		private static void LoadDueLevel()
		{
			AsyncOperation load = _levelLoad;
			if (load == null)
			{
				return;
			}
			_levelLoad = null;
			foreach (GameObject go in RootGameObjects())
			{
				if (!go._keptOnLoad)
				{
					DestroyImmediate(go);
				}
			}
			Action build;
			if (Scenes.TryGetValue(_levelToLoad, out build))
			{
				build();
			}
			else
			{
				// Unity reports a level missing from the build as an error and leaves the current
				// scene loaded; here the scene is already gone and this is only a plain log line.
				Debug.Log("Application::LoadLevelAsync - no scene data for " + _levelToLoad);
			}
			load._isDone = true;
		}

		internal static void Register(GameObject go)
		{
			go._inScene = true;
			_scene.Add(go);
		}

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			return _scene.ToArray();
		}

		internal static IEnumerable<GameObject> RootGameObjects()
		{
			return _scene.FindAll(go => go.transform.parent == null);
		}

		internal static void ComponentAdded(Component c)
		{
			if (_suspendAwake == 0 && c.gameObject._inScene && c.gameObject.activeInHierarchy)
			{
				Wake(c);
			}
		}

		private static void Wake(Component c)
		{
			if (c._destroyed)
			{
				return;
			}
			if (_awoken.Add(c) && c is MonoBehaviour)
			{
				Messenger.Invoke(c, "Awake", null);
			}
			if (c is Behaviour b && b.enabled && !c._destroyed && c.gameObject.activeInHierarchy && _enabledCalled.Add(c) && c is MonoBehaviour)
			{
				Messenger.Invoke(c, "OnEnable", null);
			}
		}

		private static void Disable(Component c)
		{
			if (_enabledCalled.Remove(c) && c is MonoBehaviour)
			{
				Messenger.Invoke(c, "OnDisable", null);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.gameObject._inScene || !b.gameObject.activeInHierarchy || _suspendAwake > 0)
			{
				return;
			}
			if (b.enabled)
			{
				Wake(b);
			}
			else
			{
				Disable(b);
			}
		}

		// the object's activeInHierarchy changed: wake or disable its scripts and its children's
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (!go._inScene || _suspendAwake > 0)
			{
				return;
			}
			foreach (Component c in go._components.ToArray())
			{
				if (nowActive)
				{
					Wake(c);
				}
				else
				{
					Disable(c);
				}
			}
			if (!nowActive)
			{
				_routines.RemoveAll(r => r.owner.gameObject == go);
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				if (child.gameObject.activeSelf)
				{
					ActiveChanged(child.gameObject, nowActive);
				}
			}
		}

		// wakes every active object of a tree that has just been put in the scene
		internal static void Awaken(GameObject root)
		{
			if (root.activeInHierarchy)
			{
				ActiveChanged(root, true);
			}
		}

		internal static Type FindType(string className)
		{
			lock (_types)
			{
				Type found;
				if (_types.TryGetValue(className, out found))
				{
					return found;
				}
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try
					{
						types = a.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = Array.FindAll(e.Types, t => t != null);
					}
					foreach (Type t in types)
					{
						if (t.Name == className && typeof(Component).IsAssignableFrom(t))
						{
							found = t;
						}
					}
				}
				_types[className] = found;
				return found;
			}
		}
		#endregion

		#region -destruction
		internal static void Destroy(Object obj, float t)
		{
			if (obj == null)
			{
				return;
			}
			_toDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}

		private static void DestroyDue()
		{
			List<KeyValuePair<float, Object>> due = _toDestroy.FindAll(p => p.Key <= Time.time);
			_toDestroy.RemoveAll(p => p.Key <= Time.time);
			foreach (KeyValuePair<float, Object> p in due)
			{
				DestroyImmediate(p.Value);
			}
		}

		internal static void DestroyImmediate(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform._children.ToArray())
				{
					DestroyImmediate(child.gameObject);
				}
				foreach (Component c in go._components.ToArray())
				{
					if (!(c is Transform))
					{
						DestroyImmediate(c);
					}
				}
				if (go.transform.parent != null)
				{
					go.transform.parent._children.Remove(go.transform);
				}
				_scene.Remove(go);
				go.transform._destroyed = true;
				go._destroyed = true;
				return;
			}
			Component component = obj as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				Disable(component);
				if (_awoken.Remove(component) && component is MonoBehaviour)
				{
					Messenger.Invoke(component, "OnDestroy", null);
				}
				_enabledCalled.Remove(component);
				_started.Remove(component);
				_routines.RemoveAll(r => r.owner == component);
				_overlaps.RemoveWhere(p => p.Item1 == component || p.Item2 == component);
				component.gameObject.RemoveComponent(component);
				component._destroyed = true;
				return;
			}
			obj._destroyed = true;
		}
		#endregion

		#region -coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Routine r = new Routine { owner = owner };
			r.stack.Push(routine);
			if (Step(r))
			{
				_routines.Add(r);
			}
			return r.handle;
		}

		// runs the routine to its next yield; false when it has finished
		private static bool Step(Routine r)
		{
			while (r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					r.stack.Clear();
				}
				if (!more)
				{
					if (r.stack.Count > 0)
					{
						r.stack.Pop();
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				r.waitFor = current;
				if (current is WaitForSeconds w)
				{
					r.resumeAt = Time.time + w._seconds;
				}
				return true;
			}
			r.handle._done = true;
			return false;
		}

		private static bool Ready(Routine r, bool endOfFrame)
		{
			object w = r.waitFor;
			if (w is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame)
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time >= r.resumeAt;
			}
			if (w is Coroutine c)
			{
				return c._done;
			}
			if (w is AsyncOperation op)
			{
				return op.isDone;
			}
			if (w is WWW www)
			{
				return www.isDone;
			}
			return true;
		}

		private static void RunRoutines(bool endOfFrame)
		{
			foreach (Routine r in _routines.ToArray())
			{
				if (!_routines.Contains(r))
				{
					continue;
				}
				if (r.owner == null || !r.owner.gameObject.activeInHierarchy)
				{
					_routines.Remove(r);
					continue;
				}
				if (Ready(r, endOfFrame) && !Step(r))
				{
					_routines.Remove(r);
				}
			}
		}
		#endregion

		#region -physics
		private static void StepPhysics(float dt)
		{
			foreach (Rigidbody body in Live<Rigidbody>())
			{
				body.Step(dt);
			}
			List<Collider> colliders = Live<Collider>().FindAll(c => c.enabled);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; ++i)
			{
				for (int j = i + 1; j < colliders.Count; ++j)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					Rigidbody bodyA = a.attachedRigidbody;
					Rigidbody bodyB = b.attachedRigidbody;
					// Pairs are tested by axis-aligned world bounds, and only enter and exit are
					// sent; Unity tests the collider shapes, also sends OnTriggerStay each step,
					// and makes solid pairs collide with OnCollision messages.
					if ((!a.isTrigger && !b.isTrigger) || (bodyA == null && bodyB == null) || bodyA == bodyB || !Overlap(a, b))
					{
						continue;
					}
					now.Add((a, b));
				}
			}
			foreach ((Collider, Collider) pair in _overlaps)
			{
				if (!now.Contains(pair) && pair.Item1 && pair.Item2)
				{
					SendTrigger("OnTriggerExit", pair.Item1, pair.Item2);
				}
			}
			foreach ((Collider, Collider) pair in now)
			{
				if (!_overlaps.Contains(pair) && pair.Item1 && pair.Item2)
				{
					SendTrigger("OnTriggerEnter", pair.Item1, pair.Item2);
				}
			}
			_overlaps.Clear();
			_overlaps.UnionWith(now);
		}

		private static bool Overlap(Collider a, Collider b)
		{
			Vector3 minA, maxA, minB, maxB;
			a.GetWorldBounds(out minA, out maxA);
			b.GetWorldBounds(out minB, out maxB);
			return minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y && minA.z <= maxB.z && maxA.z >= minB.z;
		}

		// each side hears of the other, on its own object and on its body's object
		private static void SendTrigger(string message, Collider a, Collider b)
		{
			SendTriggerTo(message, a, b);
			SendTriggerTo(message, b, a);
		}

		private static void SendTriggerTo(string message, Collider self, Collider other)
		{
			Messenger.Send(self.gameObject, message, other);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
			{
				Messenger.Send(body.gameObject, message, other);
			}
		}
		#endregion

		#region -log
		internal static void Log(string text, LogType type)
		{
			string prefix = type == LogType.Log ? "" : type + ": ";
			Console.WriteLine(prefix + text);
			if (LogWritten != null)
			{
				LogWritten(text, type);
			}
			if (Application._logCallback != null && !_inLogCallback)
			{
				_inLogCallback = true;
				try
				{
					// The stack trace is always empty here; Unity passes the trace of the logging
					// call.
					Application._logCallback(text, "", type);
				}
				finally
				{
					_inLogCallback = false;
				}
			}
		}
		#endregion
	}
}
