using System;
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

        private void OnUpdateRespond(bool success, UpdateModel respond)
        {
            if (!success)
            {
                CheckForCachedData();
                return;
            }

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(respond);
            PlayerPrefs.SetString(playerPrefsKey, json);
            PlayerPrefs.Save();

            if (string.IsNullOrWhiteSpace(respond.downloadLink))
            {
                Close();
                return;
            }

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

            int currentVersionInt = GetInt(currentVersion);
            int serverVersionInt = GetInt(serverVersion);

            if (currentVersionInt < serverVersionInt)
            {
                return true;
            }

            return false;
        }

        private void ShowForceUpdatePopup(UpdateModel respond)
        {
            var popUp = Singleton<MainMenuManager>.Instance.popup;
            popUp.PopupWithAction(respond.forceUpdateMessage, () =>
            {
                Application.OpenURL(respond.downloadLink);
                ShowForceUpdatePopup(respond);
            });
        }

        private void ShowUpdateMessage(UpdateModel respond)
        {
            var popUp = Singleton<MainMenuManager>.Instance.popup;
            popUp.Setup(respond.updateMessage, () =>
            {
                Application.OpenURL(respond.downloadLink);
            }, null);
        }

        private int GetInt(string str)
        {
            str = str.Replace('.', '0');
            return int.Parse(str);
        }

        private void Close()
        {
            Destroy(gameObject);
        }
    }
}
