// Stand-in for UnityEngine.Material (Unity engine): keeps the shader values set on it; nothing is shaded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		#region -variables
		private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		#endregion

		internal Material()
		{
		}

		internal Material(string name)
		{
			this.name = name;
		}

		#region -shader values
		public void SetFloat(string propertyName, float value)
		{
			_floats[propertyName] = value;
		}

		// not called by the game; lets the host and tests read back what SetFloat kept
		internal float GetFloat(string propertyName)
		{
			float value;
			return _floats.TryGetValue(propertyName, out value) ? value : 0.0f;
		}
		#endregion
	}
}
