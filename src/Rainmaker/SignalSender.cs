using System;
using UnityEngine;

// Sends a message to each of its receivers when signalled (by a button's event, or a loader when it completes).
[Serializable]
public class SignalSender
{
	#region Public Variables
	public bool onlyOnce;
	public ReceiverItem[] receivers = new ReceiverItem[0];
	#endregion

	#region Private Variables
	private bool _hasFired = false;
	#endregion

	#region Public Methods
	// The sender runs the sends, each after its receiver's delay.
	public void SendSignals(MonoBehaviour sender)
	{
		if (_hasFired && onlyOnce)
		{
			return;
		}
		if (receivers != null)
		{
			foreach (ReceiverItem item in receivers)
			{
				if (item != null)
				{
					sender.StartCoroutine(item.SendWithDelay(sender));
				}
			}
		}
		_hasFired = true;
	}
	#endregion
}
