// Stand-in for UnityEngine.WWWForm (Unity engine): form fields for a WWW post, sent as application/x-www-form-urlencoded.
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		#region -variables
		private readonly StringBuilder _fields = new StringBuilder();
		#endregion

		public void AddField(string fieldName, string value)
		{
			if (_fields.Length > 0)
			{
				_fields.Append('&');
			}
			_fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}

		// the encoded body that WWW posts
		internal byte[] data
		{
			get { return Encoding.UTF8.GetBytes(_fields.ToString()); }
		}
	}
}
