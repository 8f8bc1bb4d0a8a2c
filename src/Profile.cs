using System;
using System.Collections.Generic;
using System.Linq;
using FentavelAR.Profile;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Profile page of the MainMenu and MyClub scenes. Each edit is set on myProfile and sent; a
/// refused update puts the old value back.
/// </summary>
public class Profile : MonoBehaviour
{
    const string AvatarTitle = "Avatar";

    public GameData gameData;
    [SerializeField] TextMeshProUGUI teamNameText, ownerNameText, referralCodeText;
    [SerializeField] Image avatarImage, logoImage;
    [SerializeField] GameObject loginButton;
    [SerializeField] EditProfileFileds editProfileFileds;
    [SerializeField] SelectProfileImage selectProfileImage;

    /// <summary>
    /// The page exists in both scenes, so the active scene picks which manager's popup and login
    /// page are used.
    /// </summary>
    static bool InMainMenu => SceneManager.GetActiveScene().name == "MainMenu";

    public void Setup(ProfileM profile)
    {
        teamNameText.text = profile.teamName;
        ownerNameText.text = profile.ownerName;
        referralCodeText.text = profile.ownRefrralCode;
        // avatar and teamLogo are dictionary keys, so a value missing from gameData throws
        // KeyNotFoundException.
        avatarImage.sprite = gameData.avatars[profile.avatar];
        logoImage.sprite = gameData.logos[profile.teamLogo];
        loginButton.SetActive(profile.isGuest);
    }

    public void EditTeamName()
    {
        editProfileFileds.Setup(gameData.myProfile.teamName, "Team Name", (type, value) =>
        {
            // Cancel reports an empty type.
            if (type == "")
                return;
            string old = gameData.myProfile.teamName;
            gameData.myProfile.teamName = value;
            SendProfile(() => gameData.myProfile.teamName = old);
        });
    }

    /// <summary>
    /// Avatars are all free, so every one is passed as owned.
    /// </summary>
    public void UI_SelectAvatar()
    {
        List<Sprite> avatars = InOrder(gameData.avatars);
        // Every index is owned: three avatars give owned ids 0, 1 and 2.
        selectProfileImage.Setup(AvatarTitle, avatars, Enumerable.Range(0, avatars.Count).ToList(),
            gameData.myProfile.avatar, OnImageSelected);
    }

    public void UI_SelectLogo()
    {
        // Only the logo ids in ownedTeamLogos are passed as owned; ids are list indexes, which
        // equal the keys.
        selectProfileImage.Setup("Team Logo", InOrder(gameData.logos), gameData.myProfile.ownedTeamLogos.ToList(),
            gameData.myProfile.teamLogo, OnImageSelected);
    }

    public void UI_Login()
    {
        if (InMainMenu)
            OpenLogin(MainMenuManager.Instance, MainMenuManager.Instance.loginManager);
        else
            OpenLogin(MyClubManager.Instance, MyClubManager.Instance.loginManager);
    }

    void OpenLogin<T>(UiManager<T> manager, LoginManager loginManager) where T : MonoBehaviour
    {
        loginManager.Init(null, manager.SocketReference, gameData);
        manager.GoToPage("LoginManager");
    }

    void OnImageSelected(string type, int id)
    {
        // Closing the picker reports ("", -1) before every pick.
        if (id < 0)
            return;
        ProfileM profile = gameData.myProfile;
        // The picker passes back the title it was opened with; any title other than the avatar
        // title updates the logo.
        if (type == AvatarTitle)
        {
            int old = profile.avatar;
            profile.avatar = id;
            SendProfile(() => profile.avatar = old);
        }
        else
        {
            int old = profile.teamLogo;
            profile.teamLogo = id;
            SendProfile(() => profile.teamLogo = old);
        }
    }

    void SendProfile(Action rollback)
    {
        // On success the page and the header are redrawn from myProfile, which already holds the
        // new value.
        gameData.UpdateProfile(valid =>
        {
            if (valid)
            {
                Setup(gameData.myProfile);
                TopHeader.Instance.SetData();
                return;
            }
            // The page was never redrawn for the refused value, so only myProfile needs the old
            // value back.
            rollback();
            Popup popup = InMainMenu ? MainMenuManager.Instance.popup : MyClubManager.Instance.popup;
            popup.Setup("could not change your profile, please try again");
        });
    }

    // The picker's ids are list indexes, so the list follows the keys 0, 1, 2...
    static List<Sprite> InOrder(Dictionary<int, Sprite> sprites)
    {
        // Throws KeyNotFoundException unless the keys are exactly 0 to Count-1; with keys 0, 1 and
        // 3, the lookup of 2 fails.
        return Enumerable.Range(0, sprites.Count).Select(i => sprites[i]).ToList();
    }
}
