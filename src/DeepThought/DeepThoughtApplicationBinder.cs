using UnityEngine;

namespace DeepThought
{
	// Registers the neuron types of the application; games override BindApplicationNeurons and call the base first.
	public class DeepThoughtApplicationBinder : MonoBehaviour
	{
		#region Protected Methods
		protected virtual void BindApplicationNeurons()
		{
			NeuronFactoryStore.add<Neuron>(NeuronFactoryStore.DEFAULT_TYPE);
			NeuronFactoryStore.add<Neuron>("Neuron");
			NeuronFactoryStore.add<Neuron>("node");
			NeuronFactoryStore.add<Relay>("relay");
		}
		#endregion
	}
}
