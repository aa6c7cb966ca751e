// Stand-in for the game's web services, which can't be had here: LEGO ID sign-in, the state service (online saves), code
// validation and friends. One small HTTP server on 127.0.0.1 at a free port, started by the tests, with real state. Nobody is
// signed in until the caller's own SignIn. It answers the calls as the game sends them and as its LUFConfigs set them:
//   {StateUrl}           form POST: Input = XOR(<root method="PATH">...<data>DATA</data></root>), GameId
//   {FriendsUrl}/PATH    POST, body AES(DATA)
//   {CodeValidationUrl}CODE   GET, plain
// State service replies are <root method="PATH"><data>...</data></root> (or method="error"), friends replies JSON with Status;
// both coded like the request and wrapped as <?xml ...?><response>CODED</response>. Code validation replies
// <LEGO><ValidationResult>1 (valid) or 0</ValidationResult></LEGO>.
// Paths: signin/check/TOKEN, state/load/TOKEN, state/save/TOKEN (DATA = the save), friendship/list/TOKEN,
// friendship/request/TOKEN/LEGOID.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml;

public class ServiceStandIn : IDisposable
{
	#region -variables
	private const string _cService_State = "state";
	private const string _cService_Friends = "friends";
	private const string _cService_Validate = "validate";
	private const int _cStatus_Success = 0;
	private const int _cStatus_Failure = -1;

	// the coding keys; the LUFConfigs that point at this server must hold the same
	public string StateKey = "chima-state-key";
	public string FriendsKey = "chima-friends-key";
	public string FriendsIv = "chima2012";

	private readonly object _lock = new object();
	private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
	private readonly HashSet<string> _accounts = new HashSet<string>();
	private readonly Dictionary<string, string> _saves = new Dictionary<string, string>();
	private readonly HashSet<(string, string)> _friendRequests = new HashSet<(string, string)>();
	private readonly HashSet<(string, string)> _friendships = new HashSet<(string, string)>();
	private readonly HashSet<string> _codes = new HashSet<string>();
	private HttpListener _listener;
	#endregion

	#region -properties
	public string BaseUrl { get; private set; }

	public string StateUrl
	{
		get { return BaseUrl + _cService_State; }
	}

	public string FriendsUrl
	{
		get { return BaseUrl + _cService_Friends; }
	}

	// the code is appended to it
	public string CodeValidationUrl
	{
		get { return BaseUrl + _cService_Validate + "/"; }
	}
	#endregion

	#region -server
	public void Start()
	{
		for (int attempt = 0; _listener == null; ++attempt)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try
			{
				listener.Start();
				_listener = listener;
				BaseUrl = "http://127.0.0.1:" + port + "/";
			}
			catch (HttpListenerException) when (attempt < 5)
			{
				listener.Close();
			}
		}
		Task.Run(Listen);
	}

	public void Stop()
	{
		if (_listener != null)
		{
			_listener.Close();
			_listener = null;
		}
	}

	public void Dispose()
	{
		Stop();
	}

	private async Task Listen()
	{
		HttpListener listener = _listener;
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
			{
				return;
			}
			_ = Task.Run(() => Answer(context));
		}
	}
	#endregion

	#region -accounts
	// the page's sign-in: the session token now belongs to that LEGO ID, which exists from then on
	public void SignIn(string userToken, string legoId)
	{
		lock (_lock)
		{
			_sessions[userToken] = legoId;
			_accounts.Add(legoId);
		}
	}

	// the online save of a LEGO ID: a DeepThought XML fragment, or null when there is none
	public string LoadState(string legoId)
	{
		lock (_lock)
		{
			string state;
			return _saves.TryGetValue(legoId, out state) ? state : null;
		}
	}

	public void SaveState(string legoId, string state)
	{
		lock (_lock)
		{
			_saves[legoId] = state;
		}
	}

	public void AddCode(string code)
	{
		lock (_lock)
		{
			_codes.Add(code);
		}
	}

	// a request to a LEGO ID that has asked us already makes the two friends
	public (int Status, string Message) RequestFriendship(string fromLegoId, string toLegoId)
	{
		lock (_lock)
		{
			if (!_accounts.Contains(toLegoId))
			{
				return (_cStatus_Failure, "There is no LEGO ID '" + toLegoId + "'");
			}
			if (fromLegoId == toLegoId || _friendships.Contains((fromLegoId, toLegoId)))
			{
				return (_cStatus_Failure, toLegoId + " can't be asked again");
			}
			if (_friendRequests.Remove((toLegoId, fromLegoId)))
			{
				_friendships.Add((fromLegoId, toLegoId));
				_friendships.Add((toLegoId, fromLegoId));
				return (_cStatus_Success, "You and " + toLegoId + " are friends now");
			}
			if (!_friendRequests.Add((fromLegoId, toLegoId)))
			{
				return (_cStatus_Failure, toLegoId + " has been asked already");
			}
			return (_cStatus_Success, "Friend request sent to " + toLegoId);
		}
	}

	public string[] FriendsOf(string legoId)
	{
		lock (_lock)
		{
			return _friendships.Where(f => f.Item1 == legoId).Select(f => f.Item2).OrderBy(n => n).ToArray();
		}
	}

	public string[] FriendRequestsTo(string legoId)
	{
		lock (_lock)
		{
			return _friendRequests.Where(r => r.Item2 == legoId).Select(r => r.Item1).OrderBy(n => n).ToArray();
		}
	}

	private string SignedInUser(string userToken)
	{
		lock (_lock)
		{
			string legoId;
			return userToken != null && _sessions.TryGetValue(userToken, out legoId) ? legoId : null;
		}
	}
	#endregion

	#region -requests
	private void Answer(HttpListenerContext context)
	{
		string reply;
		string contentType = "text/xml";
		try
		{
			string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/', 2);
			string rest = path.Length > 1 ? path[1] : string.Empty;
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}

			switch (path[0])
			{
				case _cService_State:
					reply = Serve(new StandInCodec("XOR", StateKey, null), true, rest, body, StateCall, ErrorReply);
					break;
				case _cService_Friends:
					reply = Serve(new StandInCodec("AES", FriendsKey, FriendsIv), false, rest, body, FriendsCall, message => JsonReply(_cStatus_Failure, message));
					break;
				case _cService_Validate:
					reply = ValidateCode(Uri.UnescapeDataString(rest));
					break;
				default:
					context.Response.StatusCode = 404;
					reply = "There is no service at " + context.Request.Url.AbsolutePath;
					contentType = "text/plain";
					break;
			}
		}
		catch (Exception e)
		{
			context.Response.StatusCode = 500;
			reply = "ServiceStandIn::Answer - " + e.Message;
			contentType = "text/plain";
		}

		byte[] bytes = Encoding.UTF8.GetBytes(reply);
		context.Response.ContentType = contentType;
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	// decodes the call (a form post to the service, or its path with a coded body), answers it, codes the reply
	private string Serve(StandInCodec codec, bool formPost, string rest, string body, Func<string, string, string> call, Func<string, string> error)
	{
		string method = rest;
		string data;
		try
		{
			if (formPost)
			{
				XmlDocument form = new XmlDocument();
				form.XmlResolver = null;
				form.LoadXml(codec.Decode(FormField(body, "Input")));
				method = form.DocumentElement.GetAttribute("method");
				XmlNode dataNode = form.DocumentElement["data"];
				data = dataNode == null ? string.Empty : dataNode.InnerXml.Trim();
			}
			else
			{
				data = codec.Decode(body);
			}
		}
		catch (Exception e) when (e is FormatException || e is XmlException || e is System.Security.Cryptography.CryptographicException)
		{
			return Wrap(codec.Encode(error("the call can't be read: " + e.Message)));
		}
		return Wrap(codec.Encode(call(method, data)));
	}

	private static string FormField(string form, string name)
	{
		foreach (string pair in form.Split('&'))
		{
			string[] parts = pair.Split('=', 2);
			if (parts.Length == 2 && WebUtility.UrlDecode(parts[0]) == name)
			{
				return WebUtility.UrlDecode(parts[1]);
			}
		}
		throw new FormatException("the form has no " + name);
	}
	#endregion

	#region -calls
	// signin/check/TOKEN, state/load/TOKEN, state/save/TOKEN
	private string StateCall(string method, string data)
	{
		string[] parts = SplitPath(method);
		string user = parts.Length == 3 ? SignedInUser(parts[2]) : null;
		switch (parts.Length == 3 ? parts[0] + "/" + parts[1] : method)
		{
			case "signin/check":
				return Reply(method, "<signedIn>" + (user != null ? "true" : "false") + "</signedIn>");
			case "state/load":
				return user == null ? ErrorReply("not signed in") : Reply(method, "<savedata>" + LoadState(user) + "</savedata>");
			case "state/save":
				if (user == null)
				{
					return ErrorReply("not signed in");
				}
				SaveState(user, data);
				return Reply(method, "<saved>true</saved>");
			default:
				return ErrorReply("unknown call '" + method + "'");
		}
	}

	// friendship/list/TOKEN, friendship/request/TOKEN/LEGOID
	private string FriendsCall(string method, string data)
	{
		string[] parts = SplitPath(method);
		string user = parts.Length >= 3 ? SignedInUser(parts[2]) : null;
		if (user == null)
		{
			return JsonReply(_cStatus_Failure, "not signed in");
		}
		if (parts.Length == 3 && parts[0] + "/" + parts[1] == "friendship/list")
		{
			return JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "Status", _cStatus_Success },
				{ "friends", FriendsOf(user) },
				{ "requests", FriendRequestsTo(user) },
			});
		}
		if (parts.Length == 4 && parts[0] + "/" + parts[1] == "friendship/request")
		{
			(int status, string message) = RequestFriendship(user, parts[3]);
			return JsonReply(status, message);
		}
		return JsonReply(_cStatus_Failure, "unknown call '" + method + "'");
	}

	private string ValidateCode(string code)
	{
		bool valid;
		lock (_lock)
		{
			valid = _codes.Contains(code);
		}
		return "<LEGO><ValidationResult>" + (valid ? 1 : 0) + "</ValidationResult></LEGO>";
	}

	private static string[] SplitPath(string method)
	{
		return method.Split('/').Select(Uri.UnescapeDataString).ToArray();
	}

	// a coded reply in the wrapper the game's reply handling cuts away
	private static string Wrap(string coded)
	{
		return "<?xml version=\"1.0\" encoding=\"utf-8\"?><response>" + coded + "</response>";
	}

	private static string Reply(string method, string data)
	{
		return "<root method=\"" + SecurityElement.Escape(method) + "\"><data>" + data + "</data></root>";
	}

	private static string ErrorReply(string message)
	{
		return "<root method=\"error\"><message>" + SecurityElement.Escape(message) + "</message></root>";
	}

	private static string JsonReply(int status, string message)
	{
		return JsonSerializer.Serialize(new Dictionary<string, object> { { "Status", status }, { "message", message } });
	}
	#endregion
}
