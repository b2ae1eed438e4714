// Stand-in for Unity's UnityWebRequest, DownloadHandler and UnityWebRequestAsyncOperation (engine; not rebuilt here): a real HTTP GET, run to its end or timeout inside SendWebRequest.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    /// <summary>Already done when SendWebRequest returns it.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
            SetDone();
        }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>No request waits longer than this many seconds, so runs never hang on the network.</summary>
        const int MaxSeconds = 5;
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        public string url { get; set; }
        /// <summary>Seconds; 0 means the stand-in's 5 s limit.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() };
        }

        /// <summary>
        /// Runs the whole GET now, then returns a finished operation. Failures read as Unity's:
        /// "Request timeout", "Cannot resolve destination host", "Cannot connect to destination
        /// host" (network errors), or "HTTP/1.1 404 Not Found" and the like (HTTP errors).
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            int seconds = timeout > 0 ? Math.Min(timeout, MaxSeconds) : MaxSeconds;
            using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(seconds)))
            {
                try
                {
                    using (var response = client.Send(new HttpRequestMessage(HttpMethod.Get, url), cancel.Token))
                    {
                        responseCode = (long)response.StatusCode;
                        var body = new MemoryStream();
                        response.Content.ReadAsStream(cancel.Token).CopyTo(body);
                        if (downloadHandler != null)
                        {
                            downloadHandler.data = body.ToArray();
                        }
                        if (responseCode >= 400)
                        {
                            isHttpError = true;
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    Fail("Request timeout");
                }
                catch (HttpRequestException e)
                {
                    Fail(e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host"
                        : e.HttpRequestError == HttpRequestError.ConnectionError ? "Cannot connect to destination host" : e.Message);
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UriFormatException)
                {
                    Fail(e.Message);
                }
            }
            isDone = true;
            return new UnityWebRequestAsyncOperation(this);
        }

        void Fail(string message)
        {
            isNetworkError = true;
            error = message;
            responseCode = 0;
        }

        public void Dispose()
        {
            downloadHandler = null;
        }
    }
}
