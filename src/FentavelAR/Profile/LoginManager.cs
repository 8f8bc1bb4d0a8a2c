using System;
using SocketIO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FentavelAR.Profile
{
    /// <summary>
    /// Login page: Google sign-in with an optional referral code. A successful sign-in refreshes the
    /// header and leaves for Home.
    /// </summary>
    public class LoginManager : MonoBehaviour
    {
        [SerializeField] TMP_InputField referralCodeInput;

        Action<bool> onFinish;

        /// <summary>
        /// onFinish may be null. socket and gameData are not kept: GoogleSignInManager takes its
        /// own from the scene's manager.
        /// </summary>
        public void Init(Action<bool> onFinish, SocketIOComponent socket, GameData gameData)
        {
            this.onFinish = onFinish;
        }

        public void UI_GoogleSignIn()
        {
            GoogleSignInManager.Instance.Init(OnFinish, referralCodeInput.text);
        }

        void OnFinish(bool success)
        {
            onFinish?.Invoke(success);
            if (!success)
                return;
            TopHeader.Instance.SetData();
            if (SceneManager.GetActiveScene().name == "MainMenu")
                MainMenuManager.Instance.GoToPage("Home");
            else
                MyClubManager.Instance.GoToPage("Home");
        }
    }
}
