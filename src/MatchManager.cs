/// <summary>
/// Match scene controller; for now it only holds the game data for the match pages.
/// </summary>
public class MatchManager : UiManager<MatchManager>
{
    public GameData gameData;
}
