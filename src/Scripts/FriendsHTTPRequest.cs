/*
 * A Unity component that sends one HTTP request to Url with Unity's WWW class and raises
 * CallSuccess or CallFailed with a FriendsEventData. startRequest checks config and Url, then
 * starts the LoadFromURL coroutine. That coroutine either POSTs an XML currency body,
 * AES-encrypted with the config key and iv_ID when IsEncrypted, or does a plain GET. It waits for
 * the download, trims any XML declaration and wrapper tag, and passes the text to raiseSuccess,
 * which decrypts it when needed. Failures are reported through raiseError.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using UnityEngine;

public class FriendsHTTPRequest : MonoBehaviour, IUrlRequest
{
	public LUFConfig config;
	
    private string url;
    private string responseText;
	private string errorText;
    private WWW currentDownload;
	

	public string method;
	public string token;
	/// <summary>
	/// Goes inside a value element only when non-empty. Its Length is read directly, so it must not
	/// be null when useHTTPBody is true.
	/// </summary>
	public string value;
	
	////////
	public XmlDocument data;
	
	private bool isEncrypted = true;
	
	/// <summary>
	/// When true, LoadFromURL POSTs a body built from token and value. When false, it fetches Url
	/// with no body.
	/// </summary>
	public bool useHTTPBody = true;
	
	public FriendsHTTPRequest()
	{
	}
	
	public event FriendsEvent CallSuccess;
	public event FriendsEvent CallFailed;

	/// <summary>
	/// Supplying a url to this method will always use the url supplied, and prevent this
	/// class from getting the url from the configed facade/service.  - This is used when
	/// the client side Resource Manifest is out of date and we want to download the latest one 
	/// from the server. 
	/// </summary>
	/// <param name="_url"></param>
	///
	public virtual void startRequest(string _url)
	{
		// Replaces any Url set earlier. The no-argument overload still requires config to be set.
		this.Url = _url;
		startRequest();
	}
	
    public virtual void startRequest()
    {
		
		if (config == null)
		{
			raiseError("Could NOT start Friends HTTP Request!! - Config was null");
			return;
		}
		
        // Cleared on each start so texts from an earlier call on this component don't carry over.
        this.ResponseText = String.Empty;
        this.ErrorText = String.Empty;
        
		if (ApplicationSettings.DO_DEBUG) Debug.Log("startRequest: " + url);
        
		if (Url == null || Url.Length == 0)
        {
            this.raiseError("Url is empty");
            return;
        }
        
        base.StartCoroutine("LoadFromURL");
	}
        
    private IEnumerator LoadFromURL()
    {
		if (ApplicationSettings.DO_DEBUG) Debug.Log("LoadFromURL2 " + url);
		
       try
        {
          if (useHTTPBody)
          {
                // Example: token T and value 5 give
                // <currency><token>T</token><value>5</value></currency>.
                string httpBody = "<currency><token>" + token + "</token>";
              
                if (value.Length > 0)
                {
                    httpBody += "<value>" + value + "</value>";
                }
              
                httpBody += "</currency>";
    
                ASCIIEncoding encoding = new ASCIIEncoding();

				if (ApplicationSettings.DO_DEBUG) Debug.Log("FriendsHTTPRequest USING httpBody - length " + httpBody.Length);
				
				if (isEncrypted)
				{
					AESEncryption aes = new AESEncryption(config.key, config.iv_ID);
				
					httpBody = aes.Encrypt(httpBody);
				}
				
				// Passing bytes makes WWW send a POST with the body encoded as ASCII.
				currentDownload = new WWW(Url, encoding.GetBytes(httpBody));
          }
          else
          {
                currentDownload = new WWW(Url);
          }

            currentDownload.threadPriority = ThreadPriority.Low;
            
        }
        catch (Exception ex)
        {
            // Exceptions from building the body or the WWW, such as from encryption, are reported
            // and end the coroutine. C# forbids yield inside a try that has a catch, so the wait
            // comes after this block.
            raiseError(ex.Message + " While creating URL/WWWForm.");
            yield break;
        }
       
        yield return this.currentDownload;
      
        string returnText = this.currentDownload.text;
		
		// HACK 
		if (this.currentDownload.text.IndexOf("?>") != -1)
		{
			returnText = returnText.Remove(0, this.currentDownload.text.IndexOf("?>") + 2);
			
			if (isEncrypted)
			{
				int startIdx = returnText.IndexOf(">") + 1;
				int responselength = returnText.IndexOf("<", startIdx) - startIdx;
				if (responselength < 0)
				{
					raiseError("CurrentDownload error - no closing tag in [" + returnText + "]");
					yield break;
				}
				
				returnText = returnText.Substring(startIdx, responselength);
			}
		}
		
	
        // A WWW error still routes to raiseError, discarding the trimmed text.
        if (this.currentDownload.isDone && string.IsNullOrEmpty(this.currentDownload.error))
        {
            this.raiseSuccess(returnText);
        }
        else
        {
            this.raiseError("CurrentDownload error - " + this.currentDownload.error);
        }
        
	}
	
	protected void raiseSuccess(String text)
	{
		// Overall Friends API encryption
		if (IsEncrypted)
		{
			if (ApplicationSettings.DO_DEBUG) Debug.Log("Decrypting [" + text + "] ... ");
				
			Exception encryptionEx = null;
			
			string s = String.Empty;
			
			try
			{
				// Uses the same key and iv_ID as the request body. Any exception becomes a
				// CallFailed instead of propagating.
				AESEncryption decrypt = new AESEncryption(config.key, config.iv_ID);
						
				s = decrypt.Decrypt(text);
			}
			catch (Exception ex)
			{
				encryptionEx = ex;
			}
			if (encryptionEx == null) {
				if (ApplicationSettings.DO_DEBUG) Debug.Log("... decryption result [" + s + "]");

				ResponseText = s;
			}
			else
			{
				raiseError(encryptionEx.Message + " While attempting to decrypt [" + text + "].");
				return;
			}
			
			if (this.CallSuccess != null)
	        {
	            this.CallSuccess(new FriendsEventData(string.Empty, this.ResponseText));
	        }
		}
		else
		{
			if (ApplicationSettings.DO_DEBUG) Debug.Log("raiseSuccess NO ENCRYPTION [" + text + "] ... ");
			
			ResponseText = text;
			
			if (this.CallSuccess != null)
	        {
	            this.CallSuccess(new FriendsEventData(string.Empty, this.ResponseText));
	        }
		}
	}
	
    private void Start()
    {
		
        if (ApplicationSettings.DO_DEBUG) Debug.Log("FriendsHTTPRequest Starting...");
    }

    /// <summary>
    /// The event data carries the message as error text with an empty response.
    /// </summary>
    protected virtual void raiseError(String msg)
    {
        ErrorText = msg;
		
		if (ApplicationSettings.DO_DEBUG) Debug.Log("FriendsHTTPRequest error - " + msg);
		
        if (this.CallFailed != null)
        {
            this.CallFailed(new FriendsEventData(this.ErrorText, String.Empty));
        }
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
