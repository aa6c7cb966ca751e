// Part of the Unity engine stand-in: finds and calls a script's message methods by name, as Unity does (non-public and inherited ones too).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messenger
	{
		private const BindingFlags _cFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string methodName)
		{
			lock (_methods)
			{
				MethodInfo found;
				if (_methods.TryGetValue((type, methodName), out found))
				{
					return found;
				}
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(_cFlags))
					{
						if (m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						{
							// prefer the form that takes an argument, as Unity does when one is sent
							if (found == null || m.GetParameters().Length > found.GetParameters().Length)
							{
								found = m;
							}
						}
					}
				}
				_methods[(type, methodName)] = found;
				return found;
			}
		}

		internal static bool Has(Component c, string methodName)
		{
			return Find(c.GetType(), methodName) != null;
		}

		// calls the method on one script; returns what it returned
		internal static object Invoke(Component target, string methodName, object value)
		{
			MethodInfo m = Find(target.GetType(), methodName);
			if (m == null)
			{
				return null;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (value != null && !pt.IsInstanceOfType(value))
				{
					Debug.LogError("SendMessage " + methodName + ": the argument " + value.GetType().Name + " doesn't match the parameter " + pt.Name + " of " + target.GetType().Name);
					return null;
				}
				args[0] = value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null);
			}
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// sends to every script on the object; returns whether any had the method
		internal static bool Send(GameObject go, string methodName, object value)
		{
			if (go == null || !go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				if (c is MonoBehaviour && !c._destroyed && Has(c, methodName))
				{
					received = true;
					Invoke(c, methodName, value);
				}
			}
			return received;
		}
	}
}
