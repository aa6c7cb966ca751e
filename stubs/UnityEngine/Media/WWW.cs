// Stand-in for UnityEngine.WWW (Unity engine): a real HTTP request (GET, or POST of a form or of bytes) made with HttpClient in
// the background; isDone turns true when the reply or the error arrives, and a coroutine that yields the WWW waits for it.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		#region -variables
		private const string _cFormContentType = "application/x-www-form-urlencoded";
		private static readonly HttpClient _client = new HttpClient();

		/// <summary>
		/// Kept only; the request never reads it, unlike Unity, where it sets the priority of the
		/// asset bundle decompression thread.
		/// </summary>
		public ThreadPriority threadPriority = ThreadPriority.Normal;
		private readonly string _url;
		private volatile bool _isDone;
		private byte[] _bytes = new byte[0];
		private string _error;
		#endregion

		public WWW(string url)
			: this(url, (byte[])null)
		{
		}

		public WWW(string url, WWWForm form)
			: this(url, form != null ? form.data : new byte[0])
		{
		}

		// with postData (even empty) the request is a POST, as in Unity
		public WWW(string url, byte[] postData)
		{
			_url = url;
			Task.Run(() => Send(postData));
		}

		#region Properties
		public bool isDone
		{
			get { return _isDone; }
		}

		// 0 while the request is out, 1 once it is done
		public float progress
		{
			get { return _isDone ? 1.0f : 0.0f; }
		}

		// null, or what went wrong: the transport's message or the HTTP status ("404 Not Found")
		public string error
		{
			get { return _isDone ? _error : null; }
		}

		// the reply's body as UTF-8 text; empty until done
		public string text
		{
			get
			{
				if (!_isDone || _bytes.Length == 0)
				{
					return "";
				}
				return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF');
			}
		}
		#endregion

		#region -request
		private async Task Send(byte[] postData)
		{
			try
			{
				using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, _url))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.ContentType = new MediaTypeHeaderValue(_cFormContentType);
					}
					using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
					{
						_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!response.IsSuccessStatusCode)
						{
							_error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
			}
			catch (Exception ex)
			{
				_error = ex.Message;
			}
			finally
			{
				_isDone = true;
			}
		}
		#endregion
	}
}
