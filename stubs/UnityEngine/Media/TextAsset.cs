// Stand-in for UnityEngine.TextAsset (Unity engine): the text of a data file, as Resources.Load hands it out.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		#region -variables
		private readonly string _text;
		#endregion

		internal TextAsset()
			: this("", "")
		{
		}

		internal TextAsset(string name, string text)
		{
			this.name = name;
			_text = text ?? "";
		}

		#region Properties
		public string text
		{
			get { return _text; }
		}
		#endregion
	}
}
