// The stage a race completed, as GlobalInGameData._pCompletedStage holds it: 0 none, or the tournament won.
public class LevelEndStage
{
	public const int kTournament1 = 1;
	public const int kTournament2 = 2;
}
