using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace DeepThought
{
	// Maps a type name (the XML element name) to the Neuron class that is built for it.
	public static class NeuronFactoryStore
	{
		#region Constants
		public const string DEFAULT_TYPE = "default";
		#endregion

		#region Private Variables
		private static readonly Type[] _cConstructorSignature = new Type[] { typeof(Neuron), typeof(CreationParameters) };
		private static Dictionary<string, ConstructorInfo> _factories = new Dictionary<string, ConstructorInfo>();
		private static HashSet<string> _unknownTypes = new HashSet<string>();
		#endregion

		#region Public Methods
		public static void add<T>(string type) where T : Neuron
		{
			ConstructorInfo constructor = typeof(T).GetConstructor(_cConstructorSignature);
			if (constructor == null)
			{
				Debug.LogError("NeuronFactoryStore::add - " + typeof(T).Name + " has no constructor (Neuron, CreationParameters), type '" + type + "' not registered");
				return;
			}
			_factories[type] = constructor;
		}
		#endregion

		#region Internal Methods
		internal static bool has(string type)
		{
			return type != null && _factories.ContainsKey(type);
		}

		// The first type name registered for this class, or null.
		internal static string findType(Type neuronClass)
		{
			foreach (KeyValuePair<string, ConstructorInfo> factory in _factories)
			{
				if (factory.Value.DeclaringType == neuronClass)
				{
					return factory.Key;
				}
			}
			return null;
		}

		// Builds a neuron of the given type under parent; unknown types fall back to "default", then to Neuron.
		internal static Neuron create(string type, Neuron parent, CreationParameters parameters)
		{
			if (parameters.type == null)
			{
				parameters.type = type;
			}

			ConstructorInfo constructor;
			if (type == null || !_factories.TryGetValue(type, out constructor))
			{
				if (type != null && _unknownTypes.Add(type))
				{
					Debug.LogWarning("NeuronFactoryStore::create - unknown type '" + type + "', building default neurons for it");
				}
				if (!_factories.TryGetValue(DEFAULT_TYPE, out constructor))
				{
					return new Neuron(parent, parameters);
				}
			}

			try
			{
				return (Neuron)constructor.Invoke(new object[] { parent, parameters });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
		#endregion
	}
}
