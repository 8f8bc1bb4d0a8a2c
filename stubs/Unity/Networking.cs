// Stand-in for UnityEngine.Networking: UnityWebRequest doing real HTTP with HttpClient; the request
// runs off the main thread and the yieldable SendWebRequest() operation is done when it has answered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders;
        byte[] body;
        string contentType;

        public string url;
        public string method;
        public int timeout;
        public bool useHttpContinue = true;
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler = new DownloadHandler();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");
        public static UnityWebRequest Head(string url) => new UnityWebRequest(url, "HEAD");
        public static UnityWebRequest Delete(string url) => new UnityWebRequest(url, "DELETE") { downloadHandler = null }; // as in Unity
        /// <summary>
        /// The form's fields are never sent, because the body stays empty. Unity posts the form's
        /// encoded data.
        /// </summary>
        public static UnityWebRequest Post(string url, WWWForm form) =>
            new UnityWebRequest(url, "POST") { body = new byte[0], contentType = "application/x-www-form-urlencoded" };
        public static UnityWebRequest Put(string url, string bodyData) =>
            new UnityWebRequest(url, "PUT") { body = Encoding.UTF8.GetBytes(bodyData) };

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    var request = new HttpRequestMessage(new HttpMethod(method), url);
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
                    }
                    request.Headers.ExpectContinue = useHttpContinue;
                    foreach (var h in requestHeaders)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using var cts = new System.Threading.CancellationTokenSource();
                    if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                    using var response = await client.SendAsync(request, cts.Token);
                    responseCode = (long)response.StatusCode;
                    responseHeaders = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value));
                    if (downloadHandler != null) downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e is OperationCanceledException ? "Request timeout" : e.GetBaseException().Message;
                }
                op.isDone = true;
            });
            return op;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public byte[] data = new byte[0];
        public string text => Encoding.UTF8.GetString(data ?? new byte[0]);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture(bool readable) { }
        /// <summary>A texture holding the downloaded bytes (pictures are not decoded here).</summary>
        public static Texture2D GetContent(UnityWebRequest www) => new Texture2D(1, 1) { name = www.url, bytes = www.downloadHandler.data };
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture(true) };
    }

    public class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }
    public enum LoadSceneMode { Single, Additive }

    /// <summary>Loads happen at the end of the frame, from the builders the host registered.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(Engine.SceneIndex(sceneName));
        public static void LoadScene(int sceneBuildIndex) => Engine.QueueLoad(sceneBuildIndex, false);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.QueueLoad(Engine.SceneIndex(sceneName), mode == LoadSceneMode.Additive);
        public static Scene GetActiveScene() => Engine.active == null ? default : new Scene { name = Engine.active.name, buildIndex = Engine.active.index };
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }
    }
}
