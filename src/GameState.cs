/// <summary>
/// Final match numbers; team 1 is the host's side.
/// </summary>
[System.Serializable]
public class GameState
{
    public int entry;
    public int team1Goals;
    public int team2Goals;
    public int team1Positioning;
    public int team1ShotMissed;
    public int team1ShotOnTarget;
    public int team2Positioning;
    public int team2ShotMissed;
    public int team2ShotOnTarget;
}
