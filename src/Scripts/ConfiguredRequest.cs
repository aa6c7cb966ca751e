/*
 * Builds a state-service request from a call node in the config found for a Neuron, and reports
 * the outcome back to that Neuron as a message. The constructor looks up the config, finds the
 * child named after the call method, appends the arguments to that child's URL text, and passes
 * the URL, data and node to the base create. On success the response is merged into a node named
 * after the call method. On failure that node is sent empty.
 */
using DeepThought;
using LUFAPI.net.stateservice;
using UnityEngine;

public class ConfiguredRequest : AStateServiceRequest
{
    /*****************************
    * Private Members 
    *****************************/
	
	
	private Neuron _callbackItem;
    private Neuron _callNode;
	private string _callMethod;
	
    /****************************
    * Public Members
    ****************************/
	
	public ConfiguredRequest(Neuron callbackItem, string callMethod, params string[] args)
		: this(callbackItem, callMethod, string.Empty, args)
	{
	}

	// data: what the call sends (saveState's saved tree)
	public ConfiguredRequest(Neuron callbackItem, string callMethod, string data, string[] args)
	{
        this._callMethod = callMethod;
        Debug.LogWarning("ConfiguredRequest: " + _callMethod);
		
		Debug.Log("Trying to get config from : " + callbackItem.getPath() + ", " + callbackItem.serialize());
		LUFConfig config = Facades<LEGOIDFacade>.Instance.GetConfigFromNeuron(callbackItem);
		
		// If the config has no child named after the call method, the constructor stops here. In
		// that case create is never called and _callbackItem stays unset.
		_callNode = config.tryGetChild(_callMethod);
		if (_callNode == null)
		{
			Debug.LogError("Config does not contain callNode '"+_callMethod+"'");
			return;
		}
		
		// Each argument is appended after a slash: node text base with args a and b gives
		// base/a/b. A null args array leaves the node text as it is.
		string fullUrl = _callNode.Text;
        if (args != null)
		    foreach (string arg in args)
			    fullUrl += "/" + arg;
		
		_callbackItem = callbackItem;
		
		create(config, fullUrl, null, data, _callNode);
	}
    
    protected override void ResponseSuccess(Neuron eData)
    {
		Debug.Log(_callMethod + ".ResponseSuccess: " + eData.serialize());
        base.ResponseSuccess(eData);
        Neuron callback = Neuron.generate("<node name=\"" + _callMethod + "\"/>", null);
        callback.merge(eData);
        this._callbackItem.message(callback);
    }
    
    protected override void ResponseFailure(Neuron eData)
    {
		Debug.LogError(_callMethod + ".ResponseFailure" + eData.serialize());
        base.ResponseFailure(eData);
        this._callbackItem.message(Neuron.generate("<node name=\"" + _callMethod + "\"/>", null));
    }

}
