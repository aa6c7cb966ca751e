// Stand-in for UnityEngine.MonoBehaviour (Unity engine): a script component; the host calls its messages and runs its coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		#region -coroutines
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return UnityHost.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = Messenger.Invoke(this, methodName, null) as IEnumerator;
			// An unknown name gives null here with no message; Unity logs that the coroutine
			// couldn't be started.
			return routine == null ? null : StartCoroutine(routine);
		}
		#endregion
	}
}
