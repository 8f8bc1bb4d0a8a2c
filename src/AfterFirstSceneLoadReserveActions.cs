using System;
using System.Collections.Generic;

/// <summary>
/// Actions kept across a reload of scene 0; RunActions, hooked to MainMenuManager.onSuccessLogin,
/// runs them once, in order, on the next successful sign-in.
/// </summary>
public static class AfterFirstSceneLoadReserveActions
{
    static readonly Queue<Action> actions = new Queue<Action>();

    public static void AddAction(Action action)
    {
        if (action != null)
            actions.Enqueue(action);
    }

    public static void RunActions()
    {
        // Actions queued while these run wait for the sign-in after.
        for (int count = actions.Count; count > 0; count--)
            actions.Dequeue()();
    }

    public static void RequestRefCode(string code)
    {
        MainMenuManager.Instance.gameData.SetParentReferralCode(code, (valid, reason) =>
            MainMenuManager.Instance.popup.Setup(valid ? "referral code accepted" : reason));
    }
}
