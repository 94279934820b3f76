// Stand-in for Unity's web requests (UnityEngine.Networking): a real HTTP POST of the form through HttpClient,
// made at SendWebRequest, which honours the setting HTTP_PROXY as it is when the request is sent.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        private string url;
        private WWWForm form;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest { url = uri, form = form };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
            var handler = new HttpClientHandler { UseProxy = proxy != null, Proxy = proxy == null ? null : new WebProxy(proxy) };
            using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
            {
                try
                {
                    HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
                    downloadHandler.text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    isHttpError = !response.IsSuccessStatusCode;
                    if (isHttpError) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    isNetworkError = true;
                    error = e.Message;
                }
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        /// <summary>The HttpClient is released in SendWebRequest; here nothing native is held.</summary>
        public void Dispose() { }
    }
}
