using SocketIO;
using UnityEngine;

/// <summary>
/// Match scene controller: hands the server's match events to the card pick, the sounds, the
/// opponent-disconnect warning and the result panel.
/// </summary>
public class MatchManager : UiManager<MatchManager>
{
    public GameData gameData;
    public MatchSelect matchSelect;
    public OponentDisconnectWarningPanel oponentDisconnectWarningPanel;
    public GameResultPanel gameResultPanel;

    GameState lastState;

    void Start()
    {
        SocketReference.On("selectMatchTM", OnSelectMatchTM);
        SocketReference.On("gameState", OnGameState);
        SocketReference.On("oponentDisconnected", OnOponentDisconnected);
        SocketReference.On("gameResult", OnGameResult);
    }

    // The connection outlives this scene, so its handlers go with it.
    void OnDestroy()
    {
        SocketReference.Off("selectMatchTM", OnSelectMatchTM);
        SocketReference.Off("gameState", OnGameState);
        SocketReference.Off("oponentDisconnected", OnOponentDisconnected);
        SocketReference.Off("gameResult", OnGameResult);
    }

    void OnSelectMatchTM(SocketIOEvent e)
    {
        matchSelect.Setup(JsonUtility.FromJson<SelectMatchTmsM>(e.data.ToString()).tmIndexes);
    }

    /// <summary>
    /// Team 1 is the host's side. The first state plays the start sound; then my goals rising
    /// play a happy sound and my missed shots rising a missed one.
    /// </summary>
    void OnGameState(SocketIOEvent e)
    {
        GameState state = JsonUtility.FromJson<GameState>(e.data.ToString());
        GameState last = lastState ?? new GameState();
        oponentDisconnectWarningPanel.gameObject.SetActive(false);
        if (lastState == null)
            SoundManager.Instance.PlayStartSound();
        if (Mine(state.team1Goals, state.team2Goals) > Mine(last.team1Goals, last.team2Goals))
            SoundManager.Instance.PlayHappySound();
        if (Mine(state.team1ShotMissed, state.team2ShotMissed) > Mine(last.team1ShotMissed, last.team2ShotMissed))
            SoundManager.Instance.PlayMissedSound();
        lastState = state;
    }

    int Mine(int team1, int team2)
    {
        return gameData.iAmHost ? team1 : team2;
    }

    void OnOponentDisconnected(SocketIOEvent e)
    {
        int time = 0;
        e.data.GetField(ref time, "time");
        oponentDisconnectWarningPanel.gameObject.SetActive(true);
        oponentDisconnectWarningPanel.Init(time);
    }

    void OnGameResult(SocketIOEvent e)
    {
        gameResultPanel.gameObject.SetActive(true);
        gameResultPanel.Setup(JsonUtility.FromJson<GameState>(e.data.ToString()));
        SoundManager.Instance.PlayEndSound();
    }
}

[System.Serializable]
public class SelectMatchTmsM
{
    public int[] tmIndexes;
}
