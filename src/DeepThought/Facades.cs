/*
 * A static field per type T holds one instance: Register sets it, Instance reads it, and it stays
 * null before any registration.
 */
using UnityEngine;

// One registered instance per facade type.
public static class Facades<T> where T : class
{
	#region Private Variables
	private static T _instance = null;
	#endregion

	#region Properties
	// null until registered.
	public static T Instance
	{
		get { return _instance; }
	}
	#endregion

	#region Public Methods
	public static void Register(T instance)
	{
		// Warns only when a different non-null instance replaces another; registering null clears
		// the field silently.
		if (_instance != null && instance != null && !ReferenceEquals(_instance, instance))
		{
			Debug.LogWarning("Facades::Register - replacing the registered " + typeof(T).Name);
		}
		_instance = instance;
	}
	#endregion
}
