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
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messenger.Invoke(this, methodName, value) as IEnumerator;
			return routine == null ? null : StartCoroutine(routine);
		}

		public void StopCoroutine(string methodName)
		{
			UnityHost.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			UnityHost.StopCoroutines(this, null);
		}
		#endregion

		#region -invoke
		public void Invoke(string methodName, float time)
		{
			StartCoroutine(InvokeLater(methodName, time));
		}

		private IEnumerator InvokeLater(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Messenger.Invoke(this, methodName, null);
		}
		#endregion

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
