using DeepThought;

// A scrolling region of the older XML layouts (node type "scrollarea"); nothing in the game scrolls one.
public class GUIScrollArea : NeuronEx
{
	#region Constructors
	public GUIScrollArea(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
	}
	#endregion
}
