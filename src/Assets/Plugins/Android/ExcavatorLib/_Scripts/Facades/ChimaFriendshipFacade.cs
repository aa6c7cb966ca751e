/*
 * Receives messages from the Neuron tree and acts on them by name. A friendship list is only
 * logged. For a friend request reply, the "JSON" child is read for a numeric Status, which picks a
 * success, failure or unknown-status log line. The constructor registers the instance so other
 * code can reach it through Facades.
 */
using DeepThought;

using UnityEngine;


public class ChimaFriendshipFacade : Neuron
{
	/// <summary>
	/// These are the status values a friend request reply can carry; any other number falls to the
	/// unknown-status branch.
	/// </summary>
	public const int REQUEST_FRIEND_RESPONSE_SUCCESS = 0;
	public const int REQUEST_FRIEND_RESPONSE_FAILURE = -1;

	public ChimaFriendshipFacade (Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<ChimaFriendshipFacade>.Register(this);
	}

	public override void onMessage (Neuron messageItem, Neuron resultItem)
	{
		base.onMessage (messageItem, resultItem);

		string id = messageItem.getName();

		switch (id)
		{
			case "getFriendshipList":
				Debug.Log("Chima Friendship facade got friendship list. Data: " + messageItem.serialize());
				break;
			case "requestFriendship":
				processFriendRequestResponse(messageItem.tryGetChild("JSON"));
				break;
			case TICK_STRING:
				break;

			default:
				Debug.Log("Chima Friendship unhandled message: "+id);
				break;
		}
	}

	private void processFriendRequestResponse(Neuron response)
	{
		// A reply without a "JSON" child gets a warning and no status check.
		if (response == null)
		{
			Debug.LogWarning("Cannot process friend request response");
			return;
		}

		int statusCode = (int)response.getNumber("Status");
		switch(statusCode)
		{
			case REQUEST_FRIEND_RESPONSE_SUCCESS:
				Debug.Log("Friend successfully requested: message = '"+response.getText("message")+"'");
				break;

			case REQUEST_FRIEND_RESPONSE_FAILURE:
				Debug.LogWarning("Friend request failed: message = '"+response.getText("message")+"'");
				break;

			default:
				Debug.Log("Unknown request friend response status: "+response.getText("Status"));
				break;
		}
	}
}
