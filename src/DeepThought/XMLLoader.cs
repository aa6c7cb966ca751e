using UnityEngine;

namespace DeepThought
{
	// Loads an XML tree from a Resources text asset (child "source", else its own value) and builds it under a parent.
	public class XMLLoader : Neuron
	{
		#region Constants
		private const string SOURCE_NAME = "source";
		private const string XML_EXTENSION = ".xml";
		#endregion

		#region Private Variables
		private string _xml = null;
		#endregion

		#region Constructors
		public XMLLoader(Neuron parent, CreationParameters parameters)
			: base(parent, parameters)
		{
		}
		#endregion

		#region Public Methods
		// Synchronous: the loaded tree is under parent when HandleLoadComplete is called and when this returns.
		public void LoadUnder(Neuron parent)
		{
			if (parent == null)
			{
				Debug.LogError("XMLLoader::LoadUnder - no parent for '" + getName() + "'");
				return;
			}

			string xml = LoadSource();
			Neuron loadedRoot = xml == null ? null : parent.add(xml, null);
			if (loadedRoot == null)
			{
				Debug.LogError("XMLLoader::LoadUnder - '" + getName() + "' could not build its XML under '" + parent.getName() + "'");
			}
			HandleLoadComplete(parent, loadedRoot);
		}
		#endregion

		#region Protected Methods
		protected virtual void HandleLoadComplete(Neuron parent, Neuron loadedRoot)
		{
		}
		#endregion

		#region Private Methods
		private string LoadSource()
		{
			if (_xml != null)
			{
				return _xml;
			}

			string path = tryGetChild(SOURCE_NAME) != null ? getText(SOURCE_NAME) : Text;
			if (string.IsNullOrEmpty(path))
			{
				Debug.LogError("XMLLoader::LoadSource - '" + getName() + "' names no source");
				return null;
			}
			if (path.EndsWith(XML_EXTENSION))
			{
				path = path.Substring(0, path.Length - XML_EXTENSION.Length);
			}

			TextAsset asset = Resources.Load(path) as TextAsset;
			if (asset == null)
			{
				Debug.LogError("XMLLoader::LoadSource - text asset '" + path + "' not found");
				return null;
			}
			_xml = asset.text;
			return _xml;
		}
		#endregion
	}
}
