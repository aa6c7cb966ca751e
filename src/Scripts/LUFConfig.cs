using DeepThought;

// The settings of one web service, as the application XML gives them (under LEGOIDFacade, named after the facade that calls it).
// Children: url (the service's address), call (url, form or body), encryption (XOR, AES or none), key and iv_ID (the coding's
// key and IV; iv_ID is also the GameId of form calls), Xml_RootName (the root element of a form call's XML). Every other child
// is a call: its value is the call's path, its optional children "response" (JSON, DT or XML) and "encryption" say how the
// reply is read.
public class LUFConfig : Neuron
{
	#region -construction
	public LUFConfig(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
	#endregion

	#region -properties
	public string url
	{
		get { return getText("url"); }
	}

	public string call
	{
		get { return getText("call"); }
	}

	public string encryption
	{
		get { return getText("encryption"); }
	}

	public string key
	{
		get { return getText("key"); }
	}

	public string iv_ID
	{
		get { return getText("iv_ID"); }
	}

	public string Xml_RootName
	{
		get { return getText("Xml_RootName"); }
	}
	#endregion
}
