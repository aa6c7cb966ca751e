/*
 * Holds service replies in two forms. FriendsEventData parses an XML response into a flat
 * key-to-text map, one entry per child of the root, and keeps the document and root for callers.
 * StateServiceEventData is itself a Neuron. Its constructor records the error text, then parses
 * the response as XML or JSON, as chosen by the "response" child of a method config. Reply fields
 * become child nodes or a validation result, and any parse problem is written into ErrorText.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using DeepThought;
using UnityEngine;

/// <summary>
/// Friends event data.  Used for events from the API to the Game Features flow.
/// </summary>
public class FriendsEventData : IEventData
{
	/// <summary>
	/// The Data getter creates this map on first use. That lets setVal and the getters work even
	/// when the constructor returned early on an empty response.
	/// </summary>
	private Dictionary<string, string> data;
	private XmlDocument xmlDoc;
	private XmlNode rootNode;
	
	public string _errorText = string.Empty;
	public string _responseText = string.Empty;
	
	public FriendsEventData(string errorText, string responseText)
	{
		this.ErrorText = errorText;
		this.ResponseText = responseText;
		
		xmlDoc = new XmlDocument();
		// With no resolver, external entities or DTDs named in the response are not fetched while
		// loading.
		xmlDoc.XmlResolver = null;
		
		// A null or empty response leaves rootNode null and Data empty. Malformed XML makes
		// LoadXml throw out of the constructor.
		if (this.ResponseText == null || this.ResponseText.Length == 0)
		{
			return;
		}
		
		xmlDoc.LoadXml(this.ResponseText);
		
		
		if (ApplicationSettings.DO_DEBUG) UnityEngine.Debug.Log(" + + +  Still ok...");
		
		// The document indexer only matches the top-level element. So this picks the root when it
		// has that name and otherwise uses whatever the document element is; both branches end on
		// the same root.
		if (xmlDoc["LEGO"] != null)
		{
			rootNode = xmlDoc["LEGO"];
		}
		else
		{
			rootNode = xmlDoc.DocumentElement;
		}
		
		if (ApplicationSettings.DO_DEBUG) UnityEngine.Debug.Log(" + + +  Still STILL ok..." + rootNode.Name);
		
		// Every child becomes a key, including text nodes (named #text) and comments. Repeated
		// names overwrite earlier ones, so <a>1</a><a>2</a> leaves a mapped to 2.
		foreach (XmlNode node in rootNode.ChildNodes)
		{
			if (ApplicationSettings.DO_DEBUG) UnityEngine.Debug.Log(" + CHILD NODE:");
			if (ApplicationSettings.DO_DEBUG) UnityEngine.Debug.Log(node.Name);	
			if (ApplicationSettings.DO_DEBUG) UnityEngine.Debug.Log(node.InnerXml);
			
			setVal(node.Name, node.InnerXml);
		}
		
		if (ApplicationSettings.DO_DEBUG) UnityEngine.Debug.Log(" ////  FriendsEventData CREATED ");
		
	}
	
	public void setVal(string key, string obj)
	{
		if (this.Data.ContainsKey(key))
		{
			this.Data[key] = obj;
		}
		else
		{
			this.Data.Add(key, obj);		
		}
	}
	
	public string getVal(string key)
	{
		return (this.Data.ContainsKey(key))?Data[key]:string.Empty;
	}
	
	public int getValAsInt(string key)
	{
		// A missing key gives 0. A stored value that is empty or not numeric makes int.Parse
		// throw.
		return (this.Data.ContainsKey(key))?int.Parse(this.Data[key]):0;
	}
	
	#region Properties
	
	public Dictionary<string, string> Data
	{
	    get { 
			if (data == null) data = new Dictionary<string, string>();
			return data; 
		}
	    set { data = value; }
	}
	
	public XmlDocument XmlData
	{
		get { return xmlDoc; }
	}
	
	public XmlNode RootNode
	{
		get { return rootNode; }
	}
	
	public string ErrorText {
		get {
			return _errorText;
		}
		set {
			_errorText = value;
		}
	}
	
	public string ResponseText {
		get {
			return _responseText;
		}
		set {
			_responseText = value;
		}
	}
	#endregion
}

/////////////////////////////

public class StateServiceEventData : Neuron
{
	private const string ERROR_TEXT = "ERROR_TEXT";
	private const string RESPONSE_TEXT = "SUCCESS_TEXT";
	private const string VALIDATION_RESULT = "ValidationResult";
	
	private string _responseTextRaw = string.Empty;
	private string _errorText = string.Empty;
	private string _validationResult = string.Empty;
    
    /// <summary>
    /// Both errorText and responseText must be non-null, since their Length is read and
    /// responseText goes straight into a StringReader.
    /// </summary>
    public StateServiceEventData(Neuron config, string errorText, string responseText)
        : base(null, new CreationParameters())
    {				
		// handle error text
		ErrorText = errorText;
		if (LEGOIDFacade.DO_DEBUG && errorText.Length > 0) Debug.LogError("...ERROR TEXT [" + errorText + "]");
		
		// Read response to a string
		StringReader sr = new StringReader(responseText);
		ResponseText = sr.ReadToEnd();
		sr.Close();
		
		// For an empty response, the given error text is kept or replaced with a default message,
		// and no children are added.
		if (ResponseText.Length == 0)
		{
			if (ErrorText.Length == 0)
                ErrorText = "Response was empty";
			return;
		}
		
        Debug.LogWarning("RESPONSE DUMP: "+responseText);
        // A null config, or one without a response child, means XML parsing. JSON stores the whole
        // text under a JSON child, DT only logs a warning, and any other value is parsed as XML.
        Neuron responseFormat = config == null? null : config.tryGetChild("response");
		if (responseFormat == null)  // assume old XML by default if no response config is supplied
		{
            ParseXMLResponse();
		}
		else {
			switch (responseFormat.Text)
			{
				case "JSON":
                    ParseJSONResponse();
					break;
				case "DT":
                    Debug.LogWarning("Can the entire response text ever be Deep Thought compatible XML?");
					break;
				default:
					ParseXMLResponse();					
					break;
			}
		}
	}

	private void ParseJSONResponse()
	{
        Debug.Log("JSON RESPONSE! --> "+ResponseText);

        this.addJson("JSON", ResponseText);
        
        Debug.Log("Deep Thought Conversion to JSON node: "+getChild("JSON").serialize());
	}
	
    private void ParseXMLResponse()
    {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(ResponseText);
		
			// The // path searches the whole document for the first root element. If none exists,
			// the alternate element is tried, and only its ValidationResult is read.
			XmlNode rootNode = doc.SelectSingleNode("//root");
			
			XmlAttribute attrib = null;

			if (rootNode == null)
			{
                rootNode = doc.SelectSingleNode("//LEGO");
                
                if (rootNode == null)
                {
				    ErrorText = "LUFAPI-StateEventData(), Root + LEGO Node was NULL - " + ErrorText;
				    return;
                }
                else
                {
                    // The path starts with //, so it searches the whole document, not just under
                    // rootNode; a ValidationResult anywhere counts.
                    XmlNode validationNode =  rootNode.SelectSingleNode("//ValidationResult");

                    if (validationNode == null)
                    {
				        ErrorText = "LUFAPI-StateEventData(), LEGO Node found, but ValidationResult was NULL - " + ErrorText;
				        return;
                    }
                    ValidationResult = validationNode.InnerText;
                }
            }
			else 
			{
				// MAKE SURE METHOD IS A VALID ATTRIBUTE
				attrib = rootNode.Attributes["method"];
				
				if (attrib == null)
				{
					ErrorText = "LUFAPI-StateEventData(), No Response attribute METHOD found - " + ErrorText;
					return;
				}
				
				// Check for an error from the server.
				if (attrib.Value == "error")
				{
					// When method is error, the text of the root's first child becomes ErrorText
					// and no children are added.
					ErrorText = rootNode.FirstChild.InnerText;
					return;
				}

				XmlNode dataNode = rootNode.SelectSingleNode("//data");
				// Fields come from the first data element if there is one, else from the root's
				// direct children. Each becomes a child Neuron whose Text is the field's inner
				// XML, markup included.
				XmlNodeList subNodes = (dataNode == null) ? rootNode.ChildNodes : dataNode.ChildNodes;
				foreach (XmlNode subNode in subNodes)
				{
					if (LEGOIDFacade.DO_DEBUG) 
					{
						UnityEngine.Debug.LogError("ADDING NODE");
						UnityEngine.Debug.Log(subNode.Name);	
						UnityEngine.Debug.Log(subNode.InnerXml);
					}
                    this.addChild(subNode.Name).Text = subNode.InnerXml;	
				}
			}

    }

	#region Properties
	
	public string ErrorText {
		get
		{
			return _errorText;
		}
		set
		{
			_errorText = value;
		}
	}
	
	private string ResponseText {
		get
		{
			return _responseTextRaw;
		}
		set
		{
			_responseTextRaw = value;
		}
	}
	
	public string ValidationResult {
		get
		{
			return this._validationResult;
		}
		set
		{
			this._validationResult = value;
		}
	}
		
	#endregion
}
