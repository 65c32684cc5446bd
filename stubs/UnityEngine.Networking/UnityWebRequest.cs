// Stand-in for Unity's web request module (UnityEngine.Networking): a real HTTP GET through HttpClient.
// The request runs in the background; its result is taken over in the player loop, the first time
// the operation's isDone is read after the response (or the failure) came.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
        }

        /// <summary>
        /// Each request gives up after 30 seconds and then ends as a ConnectionError. Unity's
        /// request timeout defaults to 0, which waits without limit.
        /// </summary>
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        Task<(long code, string text, string error)> m_Task;

        public string url { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// This turns true only once Poll takes the response over, not when the response arrives.
        /// Reading this property alone never finishes a request here, whereas Unity's request
        /// completes on its own.
        /// </summary>
        public bool isDone => result != Result.InProgress;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandler() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Task = Send(url);
            return new UnityWebRequestAsyncOperation(this);
        }

        static async Task<(long, string, string)> Send(string url)
        {
            try
            {
                using var response = await s_Client.GetAsync(url);
                var text = await response.Content.ReadAsStringAsync();
                var code = (long)response.StatusCode;
                return (code, text, response.IsSuccessStatusCode ? null : $"HTTP/1.1 {code} {response.ReasonPhrase}");
            }
            catch (Exception e)
            {
                return (0, null, e.InnerException?.Message ?? e.Message);
            }
        }

        /// <summary>
        /// Takes the response over once it has come; true from then on.
        /// </summary>
        internal bool Poll()
        {
            if (isDone || m_Task == null || !m_Task.IsCompleted)
                return isDone;

            var (code, text, failure) = m_Task.Result;
            error = failure;
            if (code == 0)
            {
                result = Result.ConnectionError;
            }
            else
            {
                downloadHandler?.SetText(text);
                result = failure == null ? Result.Success : Result.ProtocolError;
            }
            return true;
        }

        public void Dispose()
        {
        }
    }

    public class DownloadHandler
    {
        public string text { get; private set; }

        internal void SetText(string value) => text = value;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public override bool isDone
        {
            get
            {
                if (!m_IsDone && webRequest.Poll())
                    Complete();
                return m_IsDone;
            }
        }
    }
}
