using System.Xml.Linq;

namespace DeepThought
{
	// What a neuron is built from: its XML element (or a name, type and value) and a free parameter.
	public class CreationParameters
	{
		#region Public Variables
		public object param = null;
		#endregion

		#region Internal Variables
		internal XElement xml = null;
		internal string name = null;
		internal string type = null;
		internal string value = null;
		#endregion

		#region Constructors
		public CreationParameters()
		{
		}

		internal CreationParameters(XElement xml, object param)
		{
			this.xml = xml;
			this.param = param;
		}

		internal CreationParameters(string name, string type, string value)
		{
			this.name = name;
			this.type = type;
			this.value = value;
		}
		#endregion
	}
}
