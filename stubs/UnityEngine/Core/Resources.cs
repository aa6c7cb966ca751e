// Stand-in for UnityEngine.Resources (Unity engine): loads text assets, and views as prefabs (see ViewLoader), from the `Resources` folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] _cTextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };

		// a view is loaded once, as Unity keeps a prefab loaded
		private static readonly Dictionary<string, Object> _views = new Dictionary<string, Object>();

		// the Resources folder copied beside the program
		private static readonly string _cFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object view;
			if (_views.TryGetValue(path, out view) && view && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
			{
				return view;
			}
			string viewFile = Path.Combine(_cFolder, path + ".view");
			if (File.Exists(viewFile) && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
			{
				view = ViewLoader.Load(File.ReadAllText(viewFile));
				_views[path] = view;
				return view;
			}
			foreach (string extension in _cTextExtensions)
			{
				string file = Path.Combine(_cFolder, path + extension);
				if (File.Exists(file) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				{
					return new TextAsset(Path.GetFileName(path), File.ReadAllText(file));
				}
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation._isDone = true;
			return operation;
		}
	}
}
