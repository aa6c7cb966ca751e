using UnityEngine;

namespace DeepThought
{
	// Registers the neuron types of the application; games override BindApplicationNeurons and call the base first.
	public class DeepThoughtApplicationBinder : MonoBehaviour
	{
		#region Internal Methods
		// DeepThoughtBehaviour calls this as it wakes, before it builds the application tree.
		internal void Bind()
		{
			BindApplicationNeurons();
		}
		#endregion

		#region Protected Methods
		protected virtual void BindApplicationNeurons()
		{
			NeuronFactoryStore.add<Neuron>(NeuronFactoryStore.DEFAULT_TYPE);
			NeuronFactoryStore.add<Neuron>("Neuron");
			NeuronFactoryStore.add<Neuron>("node");
			NeuronFactoryStore.add<Relay>("relay");
			NeuronFactoryStore.add<XMLLoader>("XMLLoader");
			NeuronFactoryStore.add<DeepThoughtRoot>("DeepThoughtRoot");
			NeuronFactoryStore.add<TrackingFacade>("TrackingFacade");
			NeuronFactoryStore.add<FlowFacade>("FlowFacade");
			NeuronFactoryStore.add<StatisticsFacade>("StatisticsFacade");
			NeuronFactoryStore.add<AchievementsFacade>("AchievementsFacade");
			NeuronFactoryStore.add<UserAccountFacade>("UserAccountFacade");
			NeuronFactoryStore.add<LEGOIDFacade>("LEGOIDFacade");
			NeuronFactoryStore.add<LUFConfig>("LUFConfig");
			NeuronFactoryStore.add<GUIRenderFacade>("GUIRenderFacade");
			NeuronFactoryStore.add<GUILayoutFacade>("GUILayoutFacade");
			GUILayoutFacade.StaticInitialise();
		}
		#endregion
	}
}
