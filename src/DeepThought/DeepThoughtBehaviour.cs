using UnityEngine;

namespace DeepThought
{
	// The framework's MonoBehaviour on the DeepThought GameObject; the boot comes with a later issue.
	public class DeepThoughtBehaviour : MonoBehaviour
	{
		#region Delegates
		public delegate void ReturnFunction();
		#endregion

		#region Private Variables
		private static DeepThoughtBehaviour _instance = null;
		private float _totalFadeAlpha = 0f;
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
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
		#endregion
	}
}
