using DeepThought;
using UnityEngine;

// The root of the application tree; registers itself in Facades<DeepThoughtRoot>.
public class DeepThoughtRoot : Neuron
{
	#region Constants
	private const string TICK_RELAY_LIST_NAME = "tickRelays";
	#endregion

	#region Constructors
	public DeepThoughtRoot(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
		Facades<DeepThoughtRoot>.Register(this);
	}
	#endregion

	#region Public Methods
	// The child marked relay="tick" (created when missing); the relays in it pass the frame tick on.
	public Neuron GetTickRelayList()
	{
		foreach (Neuron child in this)
		{
			if (child.relay == TICK_STRING)
			{
				return child;
			}
		}

		Debug.Log("DeepThoughtRoot::GetTickRelayList - no child with relay=\"" + TICK_STRING + "\", adding '" + TICK_RELAY_LIST_NAME + "'");
		Neuron relayList = addChild(TICK_RELAY_LIST_NAME);
		relayList.relay = TICK_STRING;
		return relayList;
	}
	#endregion
}
