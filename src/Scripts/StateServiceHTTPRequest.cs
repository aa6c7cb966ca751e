/*
 * Configures a UnityUrlRequest for the state service from a LUFConfig. startRequest copies the
 * config URL and calling convention, then takes one of three paths. The url path appends the
 * method to the URL. The body path encrypts dataString and sends it as the raw body. The form path
 * wraps the Header entries and dataString in an XML envelope, encrypts it, and posts it as Input
 * and GameId fields. With XOR, the base startRequest runs from a callback, possibly frames later.
 * Replies are decrypted per methodConfig and wrapped in StateServiceEventData built from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DeepThought;

public class StateServiceHTTPRequest : UnityUrlRequest
{
    // injected dependencies
    public LUFConfig config;
    /// <summary>
    /// Its encryption child, if present, overrides the decryption type for replies. It is also
    /// handed to StateServiceEventData to choose XML or JSON parsing.
    /// </summary>
    public Neuron methodConfig;
    public string method;

    protected Dictionary<string, string> header;
    /// <summary>
    /// For body calls this is the whole payload; for form calls it is wrapped in a data element
    /// when non-empty.
    /// </summary>
    public string dataString = String.Empty;
	
    public StateServiceHTTPRequest()
    {
    }
	
    public override void startRequest(string encryptionType)
    {
        // The message says url only when config exists but has no URL.
        if (config == null || config.url == null || config.url.Length == 0)
        {
            this.raiseError("Could Not Start State Service HTTP Request!! - Config " + (config == null ? String.Empty : "url ") + "was null");
            return;
        }
        _encryptionType = encryptionType;
        this.ResponseText = String.Empty;
        this.ErrorText = String.Empty;
		Url = config.url;
		if (LEGOIDFacade.DO_DEBUG) Debug.Log("Start request with config '" + config.getName() + "' calltype=" + config.call + ", encryptionType=" + config.encryption);
		// Stored for the base Call method, which picks how WWW sends the request from this value.
		_call = config.call;
		switch(config.call)  // only needed because service config's use different names
		{
			case "body" : CallConvention_Body(); break;
			case "form" : CallConvention_Form(); break;
			case "url" :
			default :
                CallConvention_Url();
                break;
		}
    }

	private void CallConvention_Url()
	{
        Url = config.url;
		Debug.Log("CALL: url -> "+Url);
        if (method != null && method != String.Empty)
        {
            Url += "/"+method;
            if (LEGOIDFacade.DO_DEBUG) Debug.Log("CallConvention_Url: " + Url);
        }
        else
        {
            if (LEGOIDFacade.DO_DEBUG) Debug.LogWarning("CallConvention_Url: no method");
        }
        base.startRequest(_encryptionType);
	}
	
	private void CallConvention_Body()
	{
        Url = config.url;
		Debug.Log("BODY: url -> "+Url);
        if (method != null && method != String.Empty)
        {
            Url += "/"+method;
        }
		// Any value other than AES, including none, uses XOR. XOR delivers its result through the
		// callback, possibly frames later, while AES calls it at once.
		switch(config.encryption)
		{
		default:
			XORCoroutine.Instance.encrypt(dataString, config.key, onCompleteBodyEncryptionRequest);
			break;
		case "AES":
			AESEncryption aes = new AESEncryption(config.key, config.iv_ID);
			onCompleteBodyEncryptionRequest(aes.Encrypt(dataString));
			break;
		}
	}
	
	private void onCompleteBodyEncryptionRequest(string encrypted) {
		_encryptedContent = encrypted;
		base.startRequest(_encryptionType);
	}

	private void CallConvention_Form()
	{
        Url = config.url;
        Debug.Log("FORM: url -> "+Url);

        // Example: root name R, method M, header a=1 and data D give the declaration, <R
        // method="M">, <a>1</a>, <data>, D, </data>, </R>, one per line. Header values are
        // inserted without escaping.
        string xml = String.Format("<?xml version=\"1.0\" encoding=\"utf-8\" ?><{0} method=\"{1}\">{2}", config.Xml_RootName, method, Environment.NewLine);
        foreach(string key in Header.Keys)
        {
            xml += "<" + key + ">" + Header[key] + "</" + key + ">" + Environment.NewLine;
        }
        if (dataString.Length > 0)
        {
            xml += "<data>" + Environment.NewLine;
            xml += dataString + Environment.NewLine;
            xml += "</data>" + Environment.NewLine;
        }
        xml += "</"+config.Xml_RootName+">";
        
        if (LEGOIDFacade.DO_DEBUG) Debug.Log(" +_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_");
        if (LEGOIDFacade.DO_DEBUG) Debug.Log(" +_+_ BEFORE encryption - " + UnityEngine.Time.realtimeSinceStartup);
        if (LEGOIDFacade.DO_DEBUG) Debug.Log(" +_+_ length : " + xml.Length);
        if (LEGOIDFacade.DO_DEBUG) Debug.Log(" +_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_");
        
		switch(config.encryption)
		{
			default:
				XORCoroutine.Instance.encrypt(xml, config.key, onCompleteFormEncryptionRequest);
				break;
			case "AES":
				AESEncryption aes = new AESEncryption(config.key, config.iv_ID);
				onCompleteFormEncryptionRequest(aes.Encrypt(xml));
				break;
		}
	}

    private void onCompleteFormEncryptionRequest(string encrypted)
    {
		if (config.call == "url")
			Debug.LogWarning("Unknown why encryption is being used for a straight URL call");
		
		// A fresh map replaces earlier params, so only Input and GameId are posted. The base Call
		// sends them as a form because _call is form.
		UrlParams = new Dictionary<string, string>();
        UrlParams.Add("Input", encrypted);
        UrlParams.Add("GameId", config.iv_ID);
        
		if (LEGOIDFacade.DO_DEBUG) Debug.Log(" +_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_");
        if (LEGOIDFacade.DO_DEBUG) Debug.Log(" +_+_ AFTER encryption - " + UnityEngine.Time.realtimeSinceStartup);
        if (LEGOIDFacade.DO_DEBUG) Debug.Log(" +_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_+_");
        
		base.startRequest(_encryptionType);
    }
	
    protected override void raiseSuccess(String text)
    {
		if (LEGOIDFacade.DO_DEBUG) Debug.Log("Decrypting [" + text + "] ... ");
				
        Exception encryptionEx = null;

        // Decryption defaults to the type given to startRequest, overridden by the method config's
        // encryption child. none and unknown values pass the text through unchanged.
        string encryption = _encryptionType;
        if (methodConfig != null)
        {
            Neuron node = methodConfig.tryGetChild("encryption");
            if (node != null)
                encryption = node.Text;
        }
            

        string s = String.Empty;

        try
        {
            switch (encryption)
            {
                case "none":
                default:
                    s = text;
                    if (LEGOIDFacade.DO_DEBUG) Debug.Log("... plain result [" + s + "]");
                    break;
                case "XOR":
                    s = XORCoroutine.decrypt(text, config.key);
                    if (LEGOIDFacade.DO_DEBUG) Debug.Log("... XOR decryption result [" + s + "]");
                    break;
                case "AES":
                    AESEncryption decrypt = new AESEncryption(config.key, config.iv_ID);
                    s = decrypt.Decrypt(text);
                    if (LEGOIDFacade.DO_DEBUG) Debug.Log("... AES decryption result [" + s + "]");
                    break;
            }
        }
        catch (Exception ex)
        {
            encryptionEx = ex;
        }
        // A decryption exception goes to the base raiseError instead of propagating, so CallFailed
        // fires and the object is still destroyed.
        if (encryptionEx == null)
        {
            base.raiseSuccess(s);
        }
        else
        {
            base.raiseError(encryptionEx.Message + " While attempting to decrypt [" + text + "].");
        }
	}

    protected override StateServiceEventData CreateServiceEventData(string error, string response)
    {
        return new StateServiceEventData(methodConfig, error, response);
    }

    /// <summary>
    /// Created on first read, so CallConvention_Form can loop over it even when no headers were
    /// set.
    /// </summary>
    public Dictionary<string, string> Header
    {
        get
        {
            if (this.header == null)
            {
                this.header = new Dictionary<string, string>();
            }
            return this.header;
        }
        set { this.header = value; }
    }
 }
