public class GameBuilder
{
	public int currentLeague = 5;
	public int teamPlayersCount = 15;
	public int numberOfRandomTeams = 32;
	private int teamsCount;
	public void BuildGame()
	{
		// Number of teams doubles with each league step; league 5 gives 32.
		teamsCount = 1 << currentLeague;
	}

}
