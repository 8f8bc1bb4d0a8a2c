/*
 * Holds the server's update reply. The version fields default to "0", so a reply without them
 * reads as no update in UpdateHandler. FromJson logs a parse error and returns null instead of
 * throwing.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace PeldaNix
{
    public class UpdateModel
    {
        public string latestVersion = "0";
        public string latestWorkingVersion = "0";
        public string updateMessage;
        public string forceUpdateMessage;
        public string downloadLink;

        public static UpdateModel FromJson(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<UpdateModel>(json);
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("problem parsing the update json: "+ex.Message);
                return null;
            }
        }
    }
}
