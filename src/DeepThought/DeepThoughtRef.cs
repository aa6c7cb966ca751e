using DeepThought;
using UnityEngine;

// Holds the DeepThought GameObject (the one with DeepThoughtBehaviour) for scripts outside it.
public class DeepThoughtRef : MonoBehaviour
{
	#region Public Variables
	public GameObject deepThought;
	#endregion

	#region Unity Methods
	private void Awake()
	{
		if (deepThought == null && DeepThoughtBehaviour.Instance != null)
		{
			deepThought = DeepThoughtBehaviour.Instance.gameObject;
		}
	}
	#endregion
}
