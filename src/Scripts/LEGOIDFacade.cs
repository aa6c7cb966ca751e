using DeepThought;
using UnityEngine;

// LEGO ID: holds the service settings, one LUFConfig child for each facade that calls a service, named after that facade.
public class LEGOIDFacade : Neuron
{
	#region -variables
	public static bool DO_DEBUG = false;
	#endregion

	#region -construction
	public LEGOIDFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<LEGOIDFacade>.Register(this);
	}
	#endregion

	#region -configs
	// the service settings of the owning facade, or null
	public LUFConfig GetConfigFromNeuron(Neuron owner)
	{
		LUFConfig config = owner == null ? null : tryGetChild(owner.getName()) as LUFConfig;
		if (config == null)
		{
			Debug.LogError("LEGOIDFacade::GetConfigFromNeuron - there is no LUFConfig for '" + (owner == null ? "null" : owner.getName()) + "'");
		}
		return config;
	}
	#endregion
}
