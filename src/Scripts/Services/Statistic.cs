using DeepThought;

// One statistic of the current player: a view of its node under StatisticsFacade/currentPlayer/<group>.
public class Statistic
{
	private Neuron _node;

	public Statistic(Neuron node)
	{
		_node = node;
	}

	public string name
	{
		get { return _node.getName(); }
	}

	public float StatValue
	{
		get { return _node.Number; }
	}

	public void setStat(float value)
	{
		_node.Number = value;
	}
}
