// Part of the Unity engine stand-in: Instantiate's copy of an object tree, with its components' serialized fields, as Unity copies a prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		private const BindingFlags _cFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private const int _cMaxDepth = 10;
		private static readonly object _cNotSerialized = new object();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			// Anything else throws here; Unity's Instantiate also copies other objects, such as a
			// ScriptableObject.
			if (source == null)
			{
				throw new ArgumentException("ObjectCloner::Clone - only game objects and components can be instantiated: " + original);
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			UnityHost._suspendAwake++;
			try
			{
				clone = CloneTree(source, null, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, map, pair.Key.GetType().Assembly == typeof(Object).Assembly);
					}
				}
				if (position.HasValue)
				{
					clone.transform.position = position.Value;
					clone.transform.rotation = rotation.Value;
				}
			}
			finally
			{
				UnityHost._suspendAwake--;
			}
			UnityHost.Awaken(clone);
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy._activeSelf = source._activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null)
			{
				copy.transform.SetParent(parent, false);
			}
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source._components)
			{
				if (!(c is Transform) && !c._destroyed)
				{
					Component added = (Component)Activator.CreateInstance(c.GetType(), true);
					added._gameObject = copy;
					copy._components.Add(added);
					map[c] = added;
				}
			}
			foreach (Transform child in source.transform._children)
			{
				CloneTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		// Unity copies the public and [SerializeField] fields of scripts; the engine's own components keep all their state
		private static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool allFields)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(_cFlags))
				{
					if (t == typeof(Behaviour) || allFields || IsSerialized(f))
					{
						object value = CopyValue(f.GetValue(from), map, 0, allFields);
						if (value != _cNotSerialized)
						{
							f.SetValue(to, value);
						}
					}
				}
			}
		}

		private static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth, bool share)
		{
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return value;
			}
			if (value is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (depth > _cMaxDepth)
			{
				return _cNotSerialized;
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; ++i)
				{
					copy.SetValue(Plain(CopyValue(array.GetValue(i), map, depth + 1, share)), i);
				}
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(Plain(CopyValue(item, map, depth + 1, share)));
				}
				return copy;
			}
			if ((type.Attributes & TypeAttributes.Serializable) != 0 && !(value is Delegate) && !(value is IDictionary))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(_cFlags))
					{
						f.SetValue(copy, Plain(CopyValue(f.GetValue(value), map, depth + 1, share)));
					}
				}
				return copy;
			}
			return share ? value : _cNotSerialized;
		}

		private static object Plain(object value)
		{
			return value == _cNotSerialized ? null : value;
		}
	}
}
