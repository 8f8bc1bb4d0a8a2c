/*
 * Checks the server's version info and then shows a forced update popup, an optional update
 * message, or nothing. CheckForUpdate asks ServerCommunicator for an UpdateModel. A successful
 * reply is cached in PlayerPrefs, and a failed request falls back to the last cached reply, which
 * takes the same decision path. NeedUpdate compares Application.version with the server versions
 * part by part. When no popup is needed the handler destroys its own GameObject, and the lazy
 * Instance creates a fresh one on the next access.
 */
using System;
using System.Linq;
using peldaNix;
using PeldaNix.ServerCommunication;
using Newtonsoft.Json;
using UnityEngine;

namespace PeldaNix
{
    public class UpdateHandler : MonoBehaviour
    {
        static UpdateHandler instance;

        public static UpdateHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("updateHandler").AddComponent<UpdateHandler>();
                }
                return instance;
            }
        }

        readonly string playerPrefsKey = "updates";

        public void CheckForUpdate()
        {
            ServerCommunicator.Instance.GetUpdates(OnUpdateRespond);
        }

        /// <summary>
        /// Checks run in priority order: a missing download link ends the check, then the minimum
        /// working version forces an update, then the latest version offers one. The cached path
        /// also enters here with success true, so it saves the same model again.
        /// </summary>
        private void OnUpdateRespond(bool success, UpdateModel respond)
        {
            if (!success)
            {
                CheckForCachedData();
                return;
            }

            // The reply is cached before any check, so a later failed request can replay it
            // through CheckForCachedData.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(respond);
            PlayerPrefs.SetString(playerPrefsKey, json);
            PlayerPrefs.Save();

            // Without a link no popup could send the user anywhere, so the versions are not
            // checked at all.
            if (string.IsNullOrWhiteSpace(respond.downloadLink))
            {
                Close();
                return;
            }

            // Being below latestWorkingVersion takes priority over latestVersion. After either
            // popup is shown the handler is not closed.
            if (NeedUpdate(respond.latestWorkingVersion))
            {
                ShowForceUpdatePopup(respond);
                return;
            }

            if (NeedUpdate(respond.latestVersion))
            {
                ShowUpdateMessage(respond);
                return;
            }

            print("app is up to date");
            Close();
        }

        private void CheckForCachedData()
        {
            var json = PlayerPrefs.GetString(playerPrefsKey);
            if (string.IsNullOrWhiteSpace(json))
            {
                Close();
                return;
            }

            var lastsavedUpdateModel = UpdateModel.FromJson(json);
            if (lastsavedUpdateModel == null)
            {
                Close();
                return;
            }

            OnUpdateRespond(true, lastsavedUpdateModel);
        }

        /// <summary>
        /// Returns true only when the server version is higher. A blank value or "0", the
        /// UpdateModel default, means no requirement. Example: app 1.2 against server 1.10 compares
        /// 1 with 1, then 2 with 10, so it returns true. App 1.2.0 against server 1.2 pads the
        /// server version with a 0, ends equal, and returns false.
        /// </summary>
        private bool NeedUpdate(string serverVersion)
        {
            if (string.IsNullOrWhiteSpace(serverVersion) || serverVersion == "0")
            {
                return false;
            }

            string currentVersion = Application.version;
            if (currentVersion == serverVersion)
            {
                return false;
            }

            // Compared part by part as numbers; a missing part counts as 0.
            string[] currentParts = currentVersion.Split('.');
            string[] serverParts = serverVersion.Split('.');
            for (int i = 0; i < Math.Max(currentParts.Length, serverParts.Length); i++)
            {
                int currentVersionInt = i < currentParts.Length ? GetInt(currentParts[i]) : 0;
                int serverVersionInt = i < serverParts.Length ? GetInt(serverParts[i]) : 0;

                if (currentVersionInt < serverVersionInt)
                {
                    return true;
                }
                if (currentVersionInt > serverVersionInt)
                {
                    return false;
                }
            }

            return false;
        }

        private void ShowForceUpdatePopup(UpdateModel respond)
        {
            var popUp = MainMenuManager.Instance.popup;
            popUp.PopupWithAction(respond.forceUpdateMessage, () =>
            {
                Application.OpenURL(respond.downloadLink);
                // After opening the link the action shows the same popup again, so the forced
                // message returns each time the action runs.
                ShowForceUpdatePopup(respond);
            });
        }

        private void ShowUpdateMessage(UpdateModel respond)
        {
            var popUp = MainMenuManager.Instance.popup;
            popUp.Setup(respond.updateMessage, () =>
            {
                // Opens the link once; nothing here shows this message again.
                Application.OpenURL(respond.downloadLink);
            }, null);
        }

        // The leading digits of a version part, so a suffix such as "-beta" is left out; none: 0.
        private int GetInt(string str)
        {
            int value;
            // A part with too many digits for an int also fails TryParse and counts as 0.
            int.TryParse(new string(str.TakeWhile(char.IsDigit).ToArray()), out value);
            return value;
        }

        private void Close()
        {
            // Destroys the GameObject that holds this handler. Instance then finds null and builds
            // a new one if it is asked again.
            Destroy(gameObject);
        }
    }
}
