/*
 * Sends HTTP requests with UnityWebRequest inside coroutines and reports each outcome through a
 * callback instead of a return value. Each public method starts a coroutine on this component. The
 * coroutine builds the request and runs it through SendWebRequest, which adds the shared settings
 * and the Authorization header. It then hands the request to HandleRespond; the HEAD request
 * checks its errors itself instead. Object bodies are serialized to JSON with Newtonsoft before
 * sending. Callbacks fire only after the request finishes, so this component's GameObject must
 * stay active and alive until then, because its coroutines stop when it is deactivated or
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace PeldaNix.ServerCommunication
{
    public class RequestHandler : MonoBehaviour
    {
        /// <summary>
        /// JsonConvert turns a null data object into the text null. The callback gets true and the
        /// response body, or false and the error text.
        /// </summary>
        public void Post(string url, object data, System.Action<bool, string> onFinishedAction)
        {
            var json = JsonConvert.SerializeObject(data);
            StartCoroutine(_PostWithRawData(url, json, onFinishedAction));
        }

        public void Post(string url, WWWForm formData, System.Action<bool, string> onFinishedAction)
        {
            StartCoroutine(_PostWithFormData(url, formData, onFinishedAction));
        }

        public void Put(string url, object data, System.Action<bool, string> onFinishedAction)
        {
            var json = JsonConvert.SerializeObject(data);
            StartCoroutine(_Put(url, json, onFinishedAction));
        }

        public void Get(string url, System.Action<bool, string> onFinishedAction)
        {
            StartCoroutine(_Get(url, onFinishedAction));
        }

        public void Remove(string url, System.Action<bool, string> onFinishedAction)
        {
            StartCoroutine(_Remove(url, onFinishedAction));
        }

        public void Head(string url, System.Action<bool, Dictionary<string, string>> onFinishedAction)
        {
            StartCoroutine(_Head(url, onFinishedAction));
        }

        /// <summary>
        /// Unlike the other requests it reads no body. On success the callback gets the response
        /// headers; on an HTTP or network error it logs a warning and gets false and null.
        /// </summary>
        IEnumerator _Head(string url, System.Action<bool, Dictionary<string, string>> onFinishedAction)
        {
            using (var www = UnityWebRequest.Head(url))
            {
                www.timeout = 10;
                yield return StartCoroutine(SendWebRequest(www));

                if (www.isHttpError || www.isNetworkError)
                {
                    Debug.LogWarning("error getting head: " + www.error);
                    onFinishedAction(false, null);
                    yield break;
                }

                onFinishedAction(true, www.GetResponseHeaders());
            }
        }

        IEnumerator _Remove(string url, System.Action<bool, string> onFinishedAction)
        {
            using (var www = UnityWebRequest.Delete(url))
            {
                // Delete comes without a download handler, and HandleRespond reads its text.
                www.downloadHandler = new DownloadHandlerBuffer();
                yield return StartCoroutine(SendWebRequest(www));
                HandleRespond(www, onFinishedAction);
            }
        }

        IEnumerator _PostWithFormData(string url, WWWForm formData, System.Action<bool, string> onFinishedAction)
        {
            using (var www = UnityWebRequest.Post(url, formData))
            {
                yield return StartCoroutine(SendWebRequest(www));
                HandleRespond(www, onFinishedAction);
            }
        }

        IEnumerator _Get(string url, System.Action<bool, string> onFinishedAction)
        {
            using (var www = UnityWebRequest.Get(url))
            {
                yield return StartCoroutine(SendWebRequest(www));
                HandleRespond(www, onFinishedAction);
            }
        }

        IEnumerator _PostWithRawData(string url, string json, System.Action<bool, string> onFinishedAction)
        {
            // Put is used because it sends the string as a raw request body. The method is then
            // switched to POST with a JSON content type, so the server receives a POST carrying
            // JSON rather than form fields.
            using (var www = UnityWebRequest.Put(url, json))
            {
                www.method = "POST";
                www.SetRequestHeader("Content-Type", "application/json");
                yield return StartCoroutine(SendWebRequest(www));
                HandleRespond(www, onFinishedAction);
            }
        }

        IEnumerator _Put(string url, string json, System.Action<bool, string> onFinishedAction)
        {
            using (var www = UnityWebRequest.Put(url, json))
            {
                www.SetRequestHeader("Content-Type", "application/json");
                yield return StartCoroutine(SendWebRequest(www));
                HandleRespond(www, onFinishedAction);
            }
        }

        /// <summary>
        /// Shared by every request. It turns off the Expect 100-continue handshake, adds the
        /// Authorization header and sets a 10-second timeout, then waits for completion. Callers
        /// yield on this coroutine, so they resume only once the response is in.
        /// </summary>
        IEnumerator SendWebRequest(UnityWebRequest www)
        {
            www.useHttpContinue = false;
            SetAuthorization(www);
            www.timeout = 10;
            yield return www.SendWebRequest();
        }

        /// <summary>
        /// Builds a Basic Authorization header from a fixed credential string, encoded as UTF-8 and
        /// then Base64. The same credentials go with every request.
        /// </summary>
        private void SetAuthorization(UnityWebRequest www)
        {
            var basicAuthBytes = System.Text.Encoding.GetEncoding("UTF-8").GetBytes("username:password");
            var headerValue = System.Convert.ToBase64String(basicAuthBytes);
            www.SetRequestHeader("Authorization", "Basic " + headerValue);
        }

        /// <summary>
        /// Reports HTTP and network errors as false with the error text rather than the body; the
        /// body is only printed to the console. On success the body text is passed on unparsed, and
        /// callers do the parsing.
        /// </summary>
        void HandleRespond(UnityWebRequest www, System.Action<bool, string> onFinishedAction)
        {
            if (www.isHttpError || www.isNetworkError)
            {
                onFinishedAction(false, www.error);
                print(www.downloadHandler.text);
            }
            else
            {
                onFinishedAction(true, www.downloadHandler.text);
            }
        }
    }
}
