using System.Collections.Generic;
using DeepThought;
using UnityEngine;

namespace LUFAPI.net.stateservice
{
	// One call to a configured service: puts a StateServiceHTTPRequest on a new object, which outlives a level load, starts it
	// with the config's coding, and hears how it ends.
	public abstract class AStateServiceRequest
	{
		#region -request
		protected void create(LUFConfig config, string method, Dictionary<string, string> header, string data, Neuron methodConfig)
		{
			GameObject go = new GameObject("StateServiceHTTPRequest " + method);
			Object.DontDestroyOnLoad(go);
			StateServiceHTTPRequest request = go.AddComponent<StateServiceHTTPRequest>();
			request.config = config;
			request.method = method;
			request.methodConfig = methodConfig;
			request.dataString = data ?? string.Empty;
			if (header != null)
			{
				request.Header = header;
			}
			request.CallSuccess += ResponseSuccess;
			request.CallFailed += ResponseFailure;
			request.startRequest(config.encryption);
		}
		#endregion

		#region -events
		protected virtual void ResponseSuccess(Neuron eData)
		{
			if (LEGOIDFacade.DO_DEBUG) Debug.Log("AStateServiceRequest::ResponseSuccess - " + eData.serialize());
		}

		protected virtual void ResponseFailure(Neuron eData)
		{
			Debug.LogWarning("AStateServiceRequest::ResponseFailure - " + (eData as StateServiceEventData).ErrorText);
		}
		#endregion
	}
}
