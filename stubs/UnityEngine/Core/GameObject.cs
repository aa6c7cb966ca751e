// Stand-in for UnityEngine.GameObject (Unity engine): name, tag, layer, active state and its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		#region -variables
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _inScene;
		internal bool _keptOnLoad;
		private Transform _transform;
		/// <summary>
		/// Takes any string here; Unity's tag setter throws for a tag not defined in the tag
		/// manager.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// No range check here; Unity rejects a layer outside 0 to 31.
		/// </summary>
		public int layer;
		#endregion

		#region -construction
		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (register)
			{
				UnityHost.Register(this);
			}
		}
		#endregion

		#region -state
		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (_destroyed || !_activeSelf)
				{
					return false;
				}
				Transform parent = _transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (wasActive != activeInHierarchy)
			{
				UnityHost.ActiveChanged(this, activeInHierarchy);
			}
		}

		public bool CompareTag(string tagName)
		{
			return tag == tagName;
		}
		#endregion

		#region -components
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type type = UnityHost.FindType(className);
			if (type == null || type.IsAbstract)
			{
				Debug.LogError("GameObject::AddComponent - can't add component '" + className + "' because it doesn't exist or is abstract.");
				return null;
			}
			return AddComponent(type);
		}

		public Component AddComponent(Type componentType)
		{
			foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)attr;
				foreach (Type required in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (required != null && !required.IsAbstract && GetComponent(required) == null)
					{
						AddComponent(required);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c._gameObject = this;
			_components.Add(c);
			UnityHost.ComponentAdded(c);
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			_components.Remove(c);
		}

		public T GetComponent<T>() where T : class
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c) && !c._destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
			{
				if (c.GetType().Name == type && !c._destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			List<T> found = new List<T>();
			foreach (Component c in _components)
			{
				if (c is T t && !c._destroyed)
				{
					found.Add(t);
				}
			}
			return found.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return _components.FindAll(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			return GetComponentInChildren(typeof(T)) as T;
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] found = GetComponentsInChildren(type, false);
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => c as T);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectComponents(type, includeInactive, found);
			return found.ToArray();
		}

		private void CollectComponents(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			found.AddRange(GetComponents(type));
			foreach (Transform child in _transform._children.ToArray())
			{
				child.gameObject.CollectComponents(type, includeInactive, found);
			}
		}
		#endregion

		#region -shortcuts
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		#endregion

		#region -messages
		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messenger.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = _transform; t != null; t = t.parent)
			{
				received |= Messenger.Send(t.gameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		private bool Broadcast(string methodName, object parameter)
		{
			bool received = Messenger.Send(this, methodName, parameter);
			foreach (Transform child in _transform._children.ToArray())
			{
				received |= child.gameObject.Broadcast(methodName, parameter);
			}
			return received;
		}
		#endregion

		#region -searches
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
				foreach (GameObject root in UnityHost.RootGameObjects())
				{
					if (root.name == parts[0] && root.activeInHierarchy)
					{
						Transform found = root.transform.Find(parts[1]);
						if (found != null && found.gameObject.activeInHierarchy)
						{
							return found.gameObject;
						}
					}
				}
				return null;
			}
			foreach (GameObject go in UnityHost.AllGameObjects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// An undefined tag gives an empty array here; Unity throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in UnityHost.AllGameObjects())
			{
				if (go.tag == tag && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}

		#endregion
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
