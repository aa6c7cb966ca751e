/*
 * Holds the state of one asynchronous read from a WebRequest response: a read buffer, byte counts,
 * progress step, stream, URI and start time. The abstract base allocates the buffer.
 * HttpWebRequestState and FtpWebRequestState override request and response to store and return
 * their HTTP or FTP objects, casting on set.
 */
using System;
using System.Net;
using System.IO;

public abstract class WebRequestState {
	public int bytesRead;
	public long totalBytes;
	public double progIncrement;
	public Stream streamResponse;
	public byte[] bufferRead;
	public Uri fileURI;
	public string FTPMethod;
	public DateTime transferStart;

    private WebRequest _request;
    private WebResponse _response;
	
	/// <summary>
	/// buffSize fixes the length of bufferRead.
	/// </summary>
	public WebRequestState(int buffSize) {
		bytesRead=0;
		bufferRead = new byte[buffSize];
		streamResponse = null;
	}

    public virtual WebRequest request
    {
        get { return null;}
        set { this._request = value;}
    }
    
    public virtual WebResponse response
    {
        get { return null; }
        set { this._response = value; }
    }
    
	
}

public class HttpWebRequestState : WebRequestState
{
    private HttpWebRequest _request;
    private HttpWebResponse _response;
    
    public HttpWebRequestState(int buffSize) : base(buffSize) {}

    public override WebRequest request
    {
        get { return this._request; }
        // Assigning a request that is not an HttpWebRequest throws InvalidCastException here.
        set { this._request = (HttpWebRequest)value; }
    }
    public override WebResponse response
    {
        get { return this._response; }
        set { this._response = (HttpWebResponse)value; }
    }
}

public class FtpWebRequestState : WebRequestState {
    private FtpWebRequest _request;
    private FtpWebResponse _response;
	
    public FtpWebRequestState(int buffSize) : base(buffSize)
    {
    }
    public override WebRequest request
    {
        get { return this._request; }
        // Assigning a request that is not an FtpWebRequest throws InvalidCastException here.
        set { this._request = (FtpWebRequest)value; }
    }
    public override WebResponse response
    {
        get { return this._response; }
        set { this._response = (FtpWebResponse)value; }
    }

}
