// Stand-in for UnityEngine.Object (Unity engine): identity, null-after-Destroy, Destroy, Instantiate and the scene searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		#region -variables
		private static int _nextInstanceId;
		private readonly int _instanceId = ++_nextInstanceId;
		private string _name = "";
		internal bool _destroyed;
		public HideFlags hideFlags;
		#endregion

		#region -identity
		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public int GetInstanceID()
		{
			return _instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && o == null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}
		#endregion

		#region -lifetime
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0.0f);
		}

		public static void Destroy(Object obj, float t)
		{
			UnityHost.Destroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0.0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			UnityHost.DestroyImmediate(obj);
		}

		// a level load destroys the objects of the scene but for those kept here
		public static void DontDestroyOnLoad(Object target)
		{
			// Marks the GameObject whether or not it is a root. Unity keeps only root GameObjects,
			// or components on them, and logs a warning for a child; this stub makes no such
			// check.
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go != null)
			{
				go._keptOnLoad = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.Clone(original, position, rotation);
		}
		#endregion

		#region -searches
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in UnityHost.AllGameObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go._components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

		public static Object[] FindSceneObjectsOfType(Type type)
		{
			return FindObjectsOfType(type);
		}
		#endregion
	}

	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = 13
	}
}
