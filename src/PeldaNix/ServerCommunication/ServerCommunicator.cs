/*
 * Gives the app one access point for server calls that turns raw responses into models. A lazily
 * created Instance lives on its own GameObject, and the request component is added to that same
 * GameObject on first use, so the request coroutines run there. Each method builds a URL from the
 * REST base link and sends a GET. It then deserializes the body with Newtonsoft and calls back
 * with true and the model. If the request or the parsing fails, the callback gets false and null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace PeldaNix.ServerCommunication
{
    public class ServerCommunicator : MonoBehaviour
    {
        private static ServerCommunicator instance;
        private RequestHandler _requestHandler;
        /// <summary>
        /// The component is added on first access and reused after that. The null check also
        /// catches a destroyed component, because Unity objects compare equal to null once
        /// destroyed.
        /// </summary>
        private RequestHandler requestHandler
        {
            get
            {
                if (_requestHandler == null)
                {
                    _requestHandler = gameObject.AddComponent<RequestHandler>();
                }
                return _requestHandler;
            }
        }

        /// <summary>
        /// Created on first access on a new GameObject; later calls reuse it until that object is
        /// destroyed.
        /// </summary>
        public static ServerCommunicator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("serverCommunicator").AddComponent<ServerCommunicator>();
                }
                return instance;
            }
        }

        #region RequestProperties

        /// <summary>
        /// Each link is computed on every use, so a change to the base link in NetworkController
        /// applies to the next request.
        /// </summary>
        static string serverRestLink => NetworkController.Instance.RestLink;

        static string updateLink => serverRestLink + "applicationsVersion/update/";
        static string getStaffUrl => serverRestLink + "cards/importedCards/";

        #endregion

        internal void GetUpdates(Action<bool, UpdateModel> onFinishAction)
        {
            bool forAndroid = Application.platform == RuntimePlatform.Android;

            // The bool is interpolated as True or False, so on Android the URL ends in
            // ?forAndroid=True.
            string requestUrl = $"{updateLink}?forAndroid={forAndroid}";

            requestHandler.Get(requestUrl, (success, wtext) =>
            {
                if (!success)
                {
                    onFinishAction(false, null);
                    return;
                }

                UpdateModel newModel;
                try
                {
                    newModel = Newtonsoft.Json.JsonConvert.DeserializeObject<UpdateModel>(wtext);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("error parsing the update Model: " + ex.Message);
                    onFinishAction(false, null);
                    return;
                }

                onFinishAction(true, newModel);
            });
        }

        /// <summary>
        /// The player id is appended straight to the path; for example, id abc gives a URL ending
        /// in cards/importedCards/abc. On failure wtext holds the request error text, which is
        /// logged.
        /// </summary>
        public void GetStaffList(string playerId, Action<bool, List<StaffMemberM>> onFinishedAction)
        {
            requestHandler.Get(getStaffUrl + playerId, (success, wtext) =>
            {
                if (!success)
                {
                    Debug.LogWarning("error getting the staff list: " + wtext);
                    onFinishedAction(false, null);
                    return;
                }

                List<StaffMemberM> staffList;
                try
                {
                    staffList = JsonConvert.DeserializeObject<List<StaffMemberM>>(wtext);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("error parsing the staff json: " + ex.Message);
                    onFinishedAction(false, null);
                    return;
                }

                onFinishedAction(true, staffList);
            });
        }
    }
}
