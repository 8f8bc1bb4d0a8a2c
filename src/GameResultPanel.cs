using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// End-of-match summary. Team 1 is the host's side, so the title is read from team 1 when this
/// player hosted and from team 2 otherwise.
/// </summary>
public class GameResultPanel : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI titleText, scoreText, entryText;
    [SerializeField] TextMeshProUGUI team1ShotOnTargetText, team1ShotMissedText, team1PositioningText;
    [SerializeField] TextMeshProUGUI team2ShotOnTargetText, team2ShotMissedText, team2PositioningText;

    public void Setup(GameState state)
    {
        scoreText.text = state.team1Goals + " - " + state.team2Goals;
        team1ShotOnTargetText.text = state.team1ShotOnTarget.ToString();
        team1ShotMissedText.text = state.team1ShotMissed.ToString();
        team1PositioningText.text = state.team1Positioning.ToString();
        team2ShotOnTargetText.text = state.team2ShotOnTarget.ToString();
        team2ShotMissedText.text = state.team2ShotMissed.ToString();
        team2PositioningText.text = state.team2Positioning.ToString();
        entryText.text = state.entry.ToString();

        bool iAmHost = MatchManager.Instance.gameData.iAmHost;
        // Goals are read from this player's side: a host with a 2 - 1 score compares 2 against 1,
        // and the guest compares 1 against 2.
        int myGoals = iAmHost ? state.team1Goals : state.team2Goals;
        int otherGoals = iAmHost ? state.team2Goals : state.team1Goals;
        // Equal counts fall through to DRAW, so only a strictly larger count gives YOU WIN.
        titleText.text = myGoals > otherGoals ? "YOU WIN" : myGoals == otherGoals ? "DRAW" : "YOU LOSE";
    }

    public void UI_BackToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
