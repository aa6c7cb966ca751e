using DeepThought;

// A drag handle of the older XML layouts (node type "dragger"); nothing in the game drags one.
public class GUIDragger : NeuronEx
{
	#region Constructors
	public GUIDragger(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
	}
	#endregion
}
