using System.Collections;
using UnityEngine;

namespace DeepThought
{
	// The framework's MonoBehaviour on the DeepThought GameObject. As it wakes it has the binder register the neuron types,
	// builds the application tree from its XML (root DeepThoughtRoot; XMLLoaders load under the root) and sends initialise
	// down it; a frame later it initialises the scene (GameSceneInitialise); each frame it ticks the relays.
	public class DeepThoughtBehaviour : MonoBehaviour
	{
		#region Public Variables
		public string _applicationXml = "Application";
		#endregion

		#region Delegates
		public delegate void ReturnFunction();
		#endregion

		#region Private Variables
		private static DeepThoughtBehaviour _instance = null;
		private float _totalFadeAlpha = 0f;
		private DeepThoughtRoot _root = null;
		private Neuron _tickMessage = null;
		#endregion

		#region Properties
		public static DeepThoughtBehaviour Instance
		{
			get { return _instance; }
		}

		// 1 covers the screen while a dock loads, 0 shows it.
		public float totalFadeAlpha
		{
			get { return _totalFadeAlpha; }
			set { _totalFadeAlpha = value; }
		}
		#endregion

		#region Unity Methods
		protected virtual void Awake()
		{
			if (_instance != null && _instance != this)
			{
				Debug.LogWarning("DeepThoughtBehaviour::Awake - a second instance on '" + gameObject.name + "'");
			}
			_instance = this;

			DeepThoughtApplicationBinder binder = GetComponent<DeepThoughtApplicationBinder>();
			if (binder != null)
			{
				binder.Bind();
			}
			BuildApplication();
		}

		// the screens make their docks in their Start, so the scene is initialised a frame after the boot
		protected virtual IEnumerator Start()
		{
			yield return null;
			GameSceneInitialise scene = GetComponent<GameSceneInitialise>();
			if (scene != null)
			{
				scene.Initialise();
			}
		}

		protected virtual void Update()
		{
			if (_root == null)
			{
				return;
			}
			if (_tickMessage == null || !_tickMessage.Alive)
			{
				_tickMessage = Extensions.CreateMessage(Neuron.TICK_STRING, "down");
			}
			_root.GetTickRelayList().message(_tickMessage);
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
		#endregion

		#region Private Methods
		private void BuildApplication()
		{
			TextAsset xml = Resources.Load(_applicationXml) as TextAsset;
			if (xml == null)
			{
				Debug.LogError("DeepThoughtBehaviour::BuildApplication - the application XML '" + _applicationXml + "' is not in Resources");
				return;
			}

			_root = Neuron.generate(xml.text, null) as DeepThoughtRoot;
			if (_root == null)
			{
				Debug.LogError("DeepThoughtBehaviour::BuildApplication - the application XML's root is not a DeepThoughtRoot");
				return;
			}
			string built = string.Empty;
			foreach (Neuron child in _root)
			{
				XMLLoader loader = child as XMLLoader;
				if (loader != null)
				{
					loader.LoadUnder(_root);
				}
			}
			foreach (Neuron child in _root)
			{
				built += " " + child.getName();
			}
			Debug.Log("DeepThoughtBehaviour::BuildApplication - application tree built:" + built + "; sending " + Neuron.INITIALISE_STRING);
			_root.message(Extensions.CreateMessage(Neuron.INITIALISE_STRING, "down"));
		}
		#endregion
	}
}
