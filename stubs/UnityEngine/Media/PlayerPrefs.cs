// Stand-in for UnityEngine.PlayerPrefs (Unity engine): the saved settings, kept in a text file (one "type<TAB>key<TAB>value"
// line each; tab, newline and backslash escaped), read on first use and written again on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		#region -variables
		private const string _cInt = "i";
		private const string _cFloat = "f";
		private const string _cString = "s";
		private const string _cEnvironmentVariable = "UNITY_PLAYERPREFS";

		private static readonly object _lock = new object();
		private static readonly Dictionary<string, KeyValuePair<string, string>> _values = new Dictionary<string, KeyValuePair<string, string>>();
		private static string _filePath;
		private static bool _loaded;
		#endregion

		#region Properties
		// the file the values live in; setting it reads the values again from the new file
		internal static string FilePath
		{
			get
			{
				lock (_lock)
				{
					if (_filePath == null)
					{
						// UNITY_PLAYERPREFS, when set, names the file, else it sits beside the
						// program; Unity keeps prefs in a store of its platform instead.
						string fromEnvironment = Environment.GetEnvironmentVariable(_cEnvironmentVariable);
						_filePath = !string.IsNullOrEmpty(fromEnvironment) ? fromEnvironment : Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
					}
					return _filePath;
				}
			}
			set
			{
				lock (_lock)
				{
					_filePath = value;
					_loaded = false;
					_values.Clear();
				}
			}
		}
		#endregion

		#region -get and set
		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, _cString) ?? defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, _cString, value ?? "");
		}

		public static bool HasKey(string key)
		{
			lock (_lock)
			{
				Load();
				return key != null && _values.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (_lock)
			{
				Load();
				if (key != null && _values.Remove(key))
				{
					Write();
				}
			}
		}

		// every change is already written; Save writes once more
		public static void Save()
		{
			lock (_lock)
			{
				Load();
				Write();
			}
		}
		#endregion

		#region -file
		// the value of key if it is kept with that type, as in Unity where GetInt of a string key gives the default
		private static string Get(string key, string type)
		{
			lock (_lock)
			{
				Load();
				KeyValuePair<string, string> entry;
				if (key != null && _values.TryGetValue(key, out entry) && entry.Key == type)
				{
					return entry.Value;
				}
				return null;
			}
		}

		private static void Set(string key, string type, string value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			lock (_lock)
			{
				Load();
				_values[key] = new KeyValuePair<string, string>(type, value);
				Write();
			}
		}

		private static void Load()
		{
			if (_loaded)
			{
				return;
			}
			_loaded = true;
			_values.Clear();
			string path = FilePath;
			if (!File.Exists(path))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length == 3 && (parts[0] == _cInt || parts[0] == _cFloat || parts[0] == _cString))
				{
					_values[Unescape(parts[1])] = new KeyValuePair<string, string>(parts[0], Unescape(parts[2]));
				}
			}
		}

		// written beside the file and moved over it, so a crash leaves the old file or the new one
		private static void Write()
		{
			string path = FilePath;
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, KeyValuePair<string, string>> pair in _values)
			{
				text.Append(pair.Value.Key).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.Value)).Append('\n');
			}
			string folder = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(folder);
			string temporary = path + ".tmp";
			File.WriteAllText(temporary, text.ToString(), new UTF8Encoding(false));
			File.Move(temporary, path, true);
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder result = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; ++i)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char next = s[++i];
					result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
				}
				else
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}
		#endregion
	}
}
