using UnityEngine;

// Sits on the DeepThought object: readies the flow that the application XML holds and enters the start location.
public class FlowLoader : MonoBehaviour
{
	public string _startLink = "Splash";

	public void Initialise()
	{
		FlowFacade flow = Facades<FlowFacade>.Instance;
		if (flow == null)
		{
			Debug.LogError("FlowLoader::Initialise - there is no FlowFacade in the application XML");
			return;
		}
		flow.ClearHistory();
	}

	public void SetStartLocation()
	{
		if (Facades<FlowFacade>.Instance != null)
		{
			Facades<FlowFacade>.Instance.FollowLink(_startLink);
		}
	}
}
