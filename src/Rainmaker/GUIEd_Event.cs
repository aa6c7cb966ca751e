using System;
using System.Security;
using System.Text;
using UnityEngine;

// One event of a button (over, leave, press, held or release): the handler's name, the object it is sent to (none:
// the screen's object), what it is sent with, and the flow link that the button follows after the handler (none: no link).
[Serializable]
public class GUIEd_Event
{
	#region Enums
	public enum Argument
	{
		None,
		Object,		// the button's GUIEd_Object
		Textfield	// the GUIEd_Textfield on the button's object
	}
	#endregion

	#region Public Variables
	public string method;
	public GameObject target;
	public Argument argument = Argument.None;
	public string link;
	#endregion

	#region Public Methods
	// The events of one kind as a node of the button's XML: <node name="onPress"><node name="0" method="OnGo" target="" argument="None"/></node>.
	public static string GetEventXml(string name, GUIEd_Event[] evs)
	{
		if (evs == null || evs.Length == 0)
		{
			return string.Empty;
		}

		StringBuilder builder = new StringBuilder();
		builder.AppendFormat("<node name=\"{0}\">", SecurityElement.Escape(name));
		for (int i = 0; i < evs.Length; i++)
		{
			GUIEd_Event ev = evs[i];
			if (ev == null)
			{
				continue;
			}
			builder.AppendFormat("<node name=\"{0}\" method=\"{1}\" target=\"{2}\" argument=\"{3}\"/>", i, SecurityElement.Escape(ev.method ?? string.Empty), SecurityElement.Escape(ev.target != null ? ev.target.name : string.Empty), ev.argument);
		}
		builder.Append("</node>");
		return builder.ToString();
	}

	// Sends the handler's name, by SendMessage, to the target, or to the screen's object when there is none; then follows the link.
	public void Send(GUIEd_Object sender, GameObject screenObject)
	{
		SendMethod(sender, screenObject);
		if (!string.IsNullOrEmpty(link) && Facades<FlowFacade>.Instance != null)
		{
			Facades<FlowFacade>.Instance.FollowLink(link);
		}
	}

	private void SendMethod(GUIEd_Object sender, GameObject screenObject)
	{
		if (string.IsNullOrEmpty(method))
		{
			return;
		}

		GameObject receiver = target != null ? target : screenObject;
		if (receiver == null)
		{
			Debug.LogWarning("GUIEd_Event::Send - no object to send '" + method + "' to from '" + sender.name + "'");
			return;
		}

		switch (argument)
		{
			case Argument.Object:
				receiver.SendMessage(method, sender, SendMessageOptions.DontRequireReceiver);
				break;

			case Argument.Textfield:
				receiver.SendMessage(method, sender.GetComponent<GUIEd_Textfield>(), SendMessageOptions.DontRequireReceiver);
				break;

			default:
				receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
				break;
		}
	}
	#endregion
}
