using System;
using System.Collections;
using UnityEngine;

// One receiver of a SignalSender: the object, the message sent to it and how long after the signal.
[Serializable]
public class ReceiverItem
{
	#region Public Variables
	public GameObject receiver;
	public string action = "OnSignal";
	public float delay;
	#endregion

	#region Public Methods
	public IEnumerator SendWithDelay(MonoBehaviour sender)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (receiver != null)
		{
			receiver.SendMessage(action, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Debug.LogWarning("ReceiverItem::SendWithDelay - no receiver for '" + action + "' from '" + sender.name + "'");
		}
	}
	#endregion
}
