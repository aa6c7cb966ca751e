using DeepThought;
using UnityEngine;

// The player's statistics, at currentPlayer/<group>/<stat>; achievements observe their values.
public class StatisticsFacade : Neuron
{
	private static readonly string _cNodeName_CurrentPlayer = "currentPlayer";

	public StatisticsFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<StatisticsFacade>.Register(this);
	}

	public void modifyStat(string group, string stat, float delta)
	{
		Neuron statNode = tryGetNeuron(_cNodeName_CurrentPlayer + "/" + group + "/" + stat);
		if (statNode == null)
		{
			Debug.LogWarning("StatisticsFacade::modifyStat - unknown statistic " + group + "/" + stat);
			return;
		}
		statNode.Number = statNode.Number + delta;
	}

	public Statistic getStatisticForCurrentPlayer(string group, string stat)
	{
		Neuron statNode = tryGetNeuron(_cNodeName_CurrentPlayer + "/" + group + "/" + stat);
		return statNode == null ? null : new Statistic(statNode);
	}

	// the statistics are saved with the game data: their copies there are brought up to date, then saved
	public void Save()
	{
		if (Facades<GameDataFacade>.Instance != null && Facades<SaveDataFacade>.Instance != null)
		{
			Facades<GameDataFacade>.Instance.TransferSavedStatData();
			Facades<SaveDataFacade>.Instance.Save("statistics");
		}
	}
}
