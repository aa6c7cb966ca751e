using UnityEngine;

// Keeps its object over scene loads; ChimaUserAccountFacade runs its coroutines on one.
public class DontDestroyOnLoad : MonoBehaviour
{
	#region -unity
	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
	}
	#endregion
}
