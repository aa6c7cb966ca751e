using System.Collections.Generic;

namespace DeepThought
{
	// The neuron that game node types derive from: adds change refs, property checks and descendant search.
	public class NeuronEx : Neuron
	{
		#region Private Variables
		/// <summary>
		/// Stays null until the first listener is added.
		/// </summary>
		private List<KeyValuePair<string, Neuron>> _changeRefs = null;
		#endregion

		#region Constructors
		public NeuronEx(Neuron parent, CreationParameters parameters)
			: base(parent, parameters)
		{
		}
		#endregion

		#region Public Methods
		// listener.onChange("name.Kind") is called once whenever this neuron's value changes, in any kind; property names the value view (Number, Text, Boolean).
		public void AddChangeRef(string property, Neuron listener)
		{
			if (listener == null)
			{
				return;
			}
			if (_changeRefs == null)
			{
				_changeRefs = new List<KeyValuePair<string, Neuron>>();
			}
			// A listener is kept once. A later call for it with another property is ignored, and
			// the first property stays.
			foreach (KeyValuePair<string, Neuron> changeRef in _changeRefs)
			{
				if (changeRef.Value == listener)
				{
					return;
				}
			}
			_changeRefs.Add(new KeyValuePair<string, Neuron>(property, listener));
		}

		// Makes sure the child property exists and holds a value, defaulting it silently.
		public Neuron VerifyProperty(string name, float defaultValue)
		{
			Neuron property = tryGetChild(name);
			if (property == null)
			{
				// A missing child is created holding the default as text and is returned.
				return new NeuronEx(this, new CreationParameters(name, PLAIN_TYPE, Value.formatNumber(defaultValue)));
			}
			if (property.Value == null)
			{
				property.setValueObject(new Value(property, Value.formatNumber(defaultValue)));
			}
			return property;
		}

		// A descendant of that name at any depth, or null.
		public Neuron tryFind(string name)
		{
			return tryGetNeuron("++" + name);
		}

		public override void Dispose()
		{
			_changeRefs = null;
			base.Dispose();
		}
		#endregion

		#region Internal Methods
		internal override void notifyChangeRefs(string kind)
		{
			if (_changeRefs == null)
			{
				return;
			}
			// Dead listeners are dropped before notifying.
			_changeRefs.RemoveAll(changeRef => !changeRef.Value.Alive);
			// A copy is iterated, so listeners may add change refs from inside onChange.
			foreach (KeyValuePair<string, Neuron> changeRef in _changeRefs.ToArray())
			{
				// A neuron named "speed" changing as Number sends "speed.Number".
				changeRef.Value.onChange(getName() + "." + kind);
			}
		}
		#endregion
	}
}
