/*
 * Lists one tile per game mode at start. A click checks the coin balance, asks for confirmation on
 * mode 0, emits startMatch over the socket and opens the search page.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class GameModePage : SerializedMonoBehaviour
{
    public GameModeItem gameModeItem;
    public Transform itemsRoot;

    public Dictionary<string, Sprite> gameModeImages;


    public void Start()
    {
        Setup();
    }
    public void Setup()
    {
        var gameModes = MainMenuManager.Instance.gameData.gameModes;
        for (int i = 0; i < gameModes.Length; i++)
        {
            var item = Instantiate(gameModeItem, itemsRoot);
            // Each mode's type must be a key in gameModeImages, or the lookup throws; the loop
            // index becomes the mode index sent back on click.
            item.Setup(gameModeImages[gameModes[i].type], gameModes[i].coin, i, StartThisGameMode);
        }
    }

    public void StartThisGameMode(int index)
    {
        // The mode cost is cast to ulong and compared with the balance: with 50 coins and a mode
        // costing 100, the popup shows and nothing is sent.
        if (MainMenuManager.Instance.gameData.myProfile.coin==0 ||  (ulong)MainMenuManager.Instance.gameData.gameModes[index].coin > MainMenuManager.Instance.gameData.myProfile.coin)
        {
            MainMenuManager.Instance.popup.Setup("YOU DONT HAVE ENOUGHE COIN!", null, null);
            return;
        }
        // Only mode 0 goes through a confirm popup; its request is emitted only if the player
        // confirms.
        if (index == 0)
        {
            MainMenuManager.Instance.popup.Setup("ARE YOU SHURE?",
            () =>
            {
                MainMenuManager.Instance.SocketReference.Emit("startMatch", new JSONObject(JsonUtility.ToJson(new StartMatchM(){modeIndex=index})));
                MainMenuManager.Instance.GoToSearchPage();
            },null);
            return;
        }
        MainMenuManager.Instance.SocketReference.Emit("startMatch", new JSONObject(JsonUtility.ToJson(new StartMatchM(){modeIndex=index})));
        MainMenuManager.Instance.GoToSearchPage();
    }
}

[System.Serializable]
public class StartMatchM
{
    public int modeIndex;
}
