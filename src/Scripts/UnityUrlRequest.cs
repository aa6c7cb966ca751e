/*
 * Base component for a one-shot WWW call whose results arrive as StateServiceEventData.
 * startRequest resets the texts, checks Url and starts LoadFromURL. That coroutine builds the WWW
 * in Call according to _call: url does a GET, form POSTs UrlParams, and body POSTs
 * _encryptedContent. It then waits, and ProcessResponse trims the reply and calls raiseSuccess.
 * Both raise methods fire their event with data from the subclass's CreateServiceEventData, then
 * destroy the game object, so each instance serves one request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public abstract class UnityUrlRequest : MonoBehaviour, IUrlRequest
{
    private string url;
    private string responseText;
    private string errorText;
    private WWW currentDownload;
    private Dictionary<string, string> urlParams;
    /// <summary>
    /// Set by a subclass before startRequest. It is only read for the body convention, where its
    /// ASCII bytes form the POST body.
    /// </summary>
    protected string _encryptedContent;
	/// <summary>
	/// Lets each subclass choose what event data wraps an error or response text.
	/// </summary>
	protected abstract StateServiceEventData CreateServiceEventData(string error, string response);
    private bool isEncrypted = true;
    protected string _encryptionType = "XOR";

    /// <summary>
    /// Defaults to form; subclasses set it before startRequest to choose how Call sends the
    /// request.
    /// </summary>
    protected string _call = "form";

    public UnityUrlRequest()
    {
    }

    #region Events
    public event StateServiceEvent CallSuccess;
    public event StateServiceEvent CallFailed;
    
    #endregion

	private void Start() {
		
	}
	
    public virtual void startRequest(string encryptionType)
    {
        _encryptionType = encryptionType;

        this.ResponseText = String.Empty;
        this.ErrorText = String.Empty;
        
		if (LEGOIDFacade.DO_DEBUG) Debug.Log("startRequest: " + url + " -  " + UnityEngine.Time.realtimeSinceStartup);
        
		if (Url == null || Url.Length == 0)
        {
            this.raiseError("Url is empty");
            return;
        }
        
        base.StartCoroutine("LoadFromURL");
	}
        
    private IEnumerator LoadFromURL()
    {            
        if (LEGOIDFacade.DO_DEBUG) Debug.Log("LoadFromURL2 " + url + " -  " + UnityEngine.Time.realtimeSinceStartup);
        
        try
        {
            Call();
        }
        catch (Exception ex)
        {
            raiseError("LoadFromURL Call: " + ex.Message);
        }
        
        if (LEGOIDFacade.DO_DEBUG) Debug.Log("LoadFromURL PRE YIELD " + UnityEngine.Time.realtimeSinceStartup);
        
        // Yielding the WWW suspends the coroutine until Unity finishes the download.
        yield return this.currentDownload;
        
        if (LEGOIDFacade.DO_DEBUG) Debug.Log("LoadFromURL POST YIELD " + UnityEngine.Time.realtimeSinceStartup);
        
        // A transport error takes precedence over the body. Otherwise a false result from
        // ProcessResponse becomes an error; for example, an encrypted reply with no closing tag.
        if (!string.IsNullOrEmpty(currentDownload.error))
        {
            raiseError("LoadFromURL Download: " + currentDownload.error);
        }
        else if (!ProcessResponse())
        {
            raiseError("LoadFromURL ProcessResponse Error!");
        }
    }

    private void Call()
    {
        if (LEGOIDFacade.DO_DEBUG) Debug.Log("LoadFromURL PRE WWW create " + UnityEngine.Time.realtimeSinceStartup);
        
        // A form call with no params falls back to a GET of the bare URL.
        if (_call == "url" || (_call == "form" && UrlParams.Count == 0))
            currentDownload = new WWW(Url);
        else if (_call == "form")
        {
    		WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> pair in UrlParams)
            {
                form.AddField(pair.Key, pair.Value);
            }
            currentDownload = new WWW(Url, form);
        }
        else if (_call == "body")
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            currentDownload = new WWW(Url, encoding.GetBytes(_encryptedContent));
        }
        else
        {
            Debug.Log("Unknown calling convention: "+_call);
        }
        
        if (LEGOIDFacade.DO_DEBUG) Debug.Log("LoadFromURL POST WWW create " + UnityEngine.Time.realtimeSinceStartup);
        currentDownload.threadPriority = ThreadPriority.Low;
    }

    private bool ProcessResponse()
    {
        if (!currentDownload.isDone)
        {
            Debug.LogError("Trying to process response before download is complete!");
            return false;
        }

        if (LEGOIDFacade.DO_DEBUG)
        {
            if (currentDownload == null) {
                Debug.LogError("Current Download is NULL!");
                return false;
            }
            Debug.Log(" -- Download Text -- ");
            Debug.Log(currentDownload.text);
        }
        
		//
		// HACK!  - okay so PHP seems to output spaces or carraige returns or both, and thus
		// makes the XOR hang.  So can we just strip the string down to the what we want.  Coool.
		//
		string returnText = currentDownload.text;
		// Example: <?xml version="1.0"?> then newline then <r>QUJD</r> becomes the newline plus
		// <r>QUJD</r>. With IsEncrypted, it becomes QUJD, the text between the first > and the
		// next <. Replies without a declaration pass through untouched.
		if (currentDownload.text.IndexOf("?>") != -1)
		{
			returnText = returnText.Remove(0, currentDownload.text.IndexOf("?>") + 2);
			if (isEncrypted)
			{
				int startIdx = returnText.IndexOf(">") + 1;
				int responselength = returnText.IndexOf("<", startIdx) - startIdx;
				if (responselength < 0)
				{
					return false;
				}
			
				returnText = returnText.Substring(startIdx, responselength);
			}
		}
	
        raiseSuccess(returnText);
        return true;
    }
    protected virtual void raiseError(String msg)
    {
		ErrorText = msg;
        if (this.CallFailed != null)
        {
            this.CallFailed(this.CreateServiceEventData(this.ErrorText, String.Empty));
        }
        // Runs after the event so listeners are called first. The game object and this component
        // are then destroyed, so the request can't be reused.
        Destroy(this.gameObject);
    }

    protected virtual void raiseSuccess(String text)
    {
        ResponseText = text;
        if (this.CallSuccess != null)
        {
            this.CallSuccess(this.CreateServiceEventData(String.Empty, this.ResponseText));
        }
        Destroy(this.gameObject);
    }

    #region Properties

    public string Url
    {
        get { return url; }
        set { url = value; }
    }
    
    public bool IsEncrypted
    {
        get { return isEncrypted; }
        set { isEncrypted = value; }
    }
    
    /// <summary>
    /// Created on first read, so Call can count it even when nothing was added.
    /// </summary>
    public Dictionary<string, string> UrlParams
    {
        get 
        {
            if (urlParams == null)
                urlParams = new Dictionary<string, string>();
            return urlParams; 
        }
        set { urlParams = value; }
    }
   
    public float Progress
    {
        get{return (this.currentDownload == null)? 0 : this.currentDownload.progress;}
    }

    public string ResponseText
    {
        get { return responseText; }
        set { responseText = value; }
    }

    public string ErrorText {
        get {
            return errorText;
        }
        set {
            errorText = value;
        }
    }
    #endregion
    

}
