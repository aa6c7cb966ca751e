// Stand-in for UnityEngine.Input (Unity engine): axes, buttons, keys and the mouse, as the host (a test or the example) sets them.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		#region -variables
		internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		internal static readonly HashSet<string> _held = new HashSet<string>();
		internal static readonly HashSet<string> _pressedThisFrame = new HashSet<string>();
		internal static Vector3 _mousePosition;
		#endregion

		public static float GetAxisRaw(string axisName)
		{
			float value;
			// An unset axis gives 0 here; Unity throws for an axis not defined in the input
			// settings.
			return _axes.TryGetValue(axisName, out value) ? value : 0.0f;
		}

		public static bool GetButtonDown(string buttonName)
		{
			return _pressedThisFrame.Contains(buttonName);
		}

		public static bool GetKey(string name)
		{
			return _held.Contains(name);
		}

		public static bool GetMouseButton(int button)
		{
			return _held.Contains("mouse " + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return _pressedThisFrame.Contains("mouse " + button);
		}

		public static Vector3 mousePosition
		{
			get { return _mousePosition; }
		}

		public static bool anyKey
		{
			get { return _held.Count > 0; }
		}

		public static void ResetInputAxes()
		{
			_axes.Clear();
			_held.Clear();
			_pressedThisFrame.Clear();
		}
	}
}
