namespace DeepThought
{
	public static class Extensions
	{
		#region Public Methods
		// A message neuron; direction "down" sends it on to the target's descendants.
		public static Neuron CreateMessage(string name, string direction)
		{
			Neuron messageItem = new Neuron(null, new CreationParameters(name, Neuron.PLAIN_TYPE, null));
			messageItem.propagate = string.IsNullOrEmpty(direction) ? null : direction;
			return messageItem;
		}

		// A neuron of a registered type under parent.
		public static Neuron CreateNode(string name, string type, Neuron parent)
		{
			return NeuronFactoryStore.create(type, parent, new CreationParameters(name, type, null));
		}
		#endregion
	}
}
