// Stand-in for the Unity engine's networking and asset bundles (real HTTP, only to GAME_SERVER_URL on this machine); it draws and plays nothing.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // The stand-in's bundle is a list of asset names, one a line; each asset is a blank of the type asked.
    public class AssetBundle : Object
    {
        readonly List<string> names = new List<string>();
        readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

        internal AssetBundle() { }

        internal static AssetBundle FromBytes(byte[] data)
        {
            var bundle = new AssetBundle();
            foreach (var line in Encoding.UTF8.GetString(data ?? new byte[0]).Split('\n'))
                if (line.Trim().Length > 0) bundle.names.Add(line.Trim());
            return bundle;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            var assets = new List<T>();
            foreach (var n in names) assets.Add(Load<T>(n));
            return assets.ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object => names.Contains(name) ? Load<T>(name) : null;

        T Load<T>(string name) where T : Object
        {
            if (loaded.TryGetValue((typeof(T), name), out var asset) && asset != null) return (T)asset;
            var blank = (T)Engine.Asset(typeof(T), name);
            loaded[(typeof(T), name)] = blank;
            return blank;
        }

        // Like the engine, the bundle itself is gone afterwards (it compares equal to null);
        // with true, the assets loaded from it go too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var asset in loaded.Values) if (asset != null) DestroyImmediate(asset);
            loaded.Clear();
            DestroyImmediate(this);
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// contentType is an internal field here, while Unity exposes it as a public property of the
    /// upload handler.
    /// </summary>
    public class UploadHandler
    {
        internal byte[] data;
        internal string contentType;
        internal UploadHandler() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    /// <summary>
    /// Unity's DownloadHandler is IDisposable, and a request with disposeDownloadHandlerOnDispose
    /// set disposes it; this one is not, so the request's Dispose only drops its reference to it.
    /// </summary>
    public class DownloadHandler
    {
        internal DownloadHandler() { }

        public byte[] data { get; private set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] body, bool success) => data = body;
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal DownloadHandlerAssetBundle() { }

        public AssetBundle assetBundle { get; private set; }

        internal override void Receive(byte[] body, bool success)
        {
            base.Receive(body, success);
            assetBundle = success ? AssetBundle.FromBytes(body) : null;
        }
    }

    // Each request goes to GAME_SERVER_URL's scheme, host and port, keeping its path and query; with
    // no GAME_SERVER_URL it ends as a network error and nothing is sent. It finishes on a later frame.
    public class UnityWebRequest : IDisposable
    {
        const string CannotConnect = "Cannot connect to destination host";
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

        sealed class Result
        {
            public long code;
            public byte[] body;
            public string error;
            public bool networkError;
        }

        readonly string url;
        readonly string method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Task<Result> task;
        CancellationTokenSource cancel;
        int sentFrame;
        bool done;
        long code;
        string err;
        bool networkError;

        UnityWebRequest(string url, string method, DownloadHandler download, UploadHandler upload)
        {
            this.url = url;
            this.method = method;
            downloadHandler = download;
            uploadHandler = upload;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandler(), null);

        public static UnityWebRequest Post(string uri, string postData)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, "POST", new DownloadHandler(), upload);
        }

        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(), null);

        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        /// <summary>
        /// Unity updates a request every frame by itself; here the state moves on only when one of
        /// these four properties, or the operation's isDone, is read.
        /// </summary>
        public bool isDone { get { Poll(); return done; } }
        public bool isNetworkError { get { Poll(); return networkError; } }
        public string error { get { Poll(); return err; } }
        public long responseCode { get { Poll(); return code; } }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            sentFrame = Engine.FrameCount;
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            string target = Target(url);
            if (target == null)
                task = Task.FromResult(new Result { networkError = true, error = CannotConnect });
            else
            {
                var message = Message(target);
                var token = cancel.Token;
                task = Task.Run(() => Send(message, token));
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Abort()
        {
            if (done) return;
            cancel?.Cancel();
            Finish(new Result { networkError = true, error = "Request aborted" });
        }

        public void Dispose()
        {
            if (!done) Abort();
            if (disposeUploadHandlerOnDispose) uploadHandler = null;
            if (disposeDownloadHandlerOnDispose) downloadHandler = null;
            cancel?.Dispose();
        }

        // The request's address with the scheme, host and port of GAME_SERVER_URL; null when unset.
        static string Target(string url)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server)) return null;
            if (!Uri.TryCreate(server, UriKind.Absolute, out var s) || !Uri.TryCreate(url, UriKind.Absolute, out var u)) return null;
            return new UriBuilder(u) { Scheme = s.Scheme, Host = s.Host, Port = s.Port }.Uri.AbsoluteUri;
        }

        HttpRequestMessage Message(string target)
        {
            var message = new HttpRequestMessage(new HttpMethod(method), target);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                string type = headers.TryGetValue("Content-Type", out var t) ? t : uploadHandler.contentType ?? "application/octet-stream";
                message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            foreach (var h in headers)
                if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && !message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            return message;
        }

        static async Task<Result> Send(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (message)
                using (var response = await client.SendAsync(message, token))
                {
                    var result = new Result { code = (long)response.StatusCode, body = await response.Content.ReadAsByteArrayAsync(token) };
                    if (!response.IsSuccessStatusCode) result.error = "HTTP/1.1 " + result.code + " " + response.ReasonPhrase;
                    return result;
                }
            }
            catch (OperationCanceledException)
            {
                return new Result { networkError = true, error = "Request timeout" };
            }
            catch (Exception)
            {
                return new Result { networkError = true, error = CannotConnect };
            }
        }

        // The answer is taken once the task has finished and a frame has passed since sending.
        void Poll()
        {
            if (!done && task != null && task.IsCompleted && Engine.FrameCount > sentFrame) Finish(task.Result);
        }

        void Finish(Result result)
        {
            done = true;
            code = result.code;
            err = result.error;
            networkError = result.networkError;
            downloadHandler?.Receive(result.body, !networkError && code >= 200 && code < 300);
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        /// <summary>
        /// Unity's operation also carries a webRequest property and a completed event; this one has
        /// neither and counts as done only once the request's isDone turns true.
        /// </summary>
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => poll = () => request.isDone;
    }
}
