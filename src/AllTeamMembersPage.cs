using System;
using UnityEngine;

/// <summary>
/// Squad list over the formation screen; onDisable fires whenever it is hidden.
/// </summary>
public class AllTeamMembersPage : MonoBehaviour
{
    public event Action onDisable;

    void OnDisable()
    {
        onDisable?.Invoke();
    }

    public void UI_Close()
    {
        gameObject.SetActive(false);
    }
}
