// Stand-in for the Unity engine: WWW, a real HTTP request (HttpClient) that runs in the background
// while the game polls isDone from the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// One request: a GET, or a POST of the given body and headers. Once isDone, text holds the body
    /// of the reply, and error is null for a success status, else the status ("404 Not Found") or
    /// the transport's error. Dispose aborts a request still running.
    /// </summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private readonly Task m_task;
        private string m_text = "";
        private string m_error;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            m_task = Run(request);
        }

        public bool isDone
        {
            get { return m_task.IsCompleted; }
        }

        /// <summary>
        /// The body of the reply as UTF-8 text; empty until done.
        /// </summary>
        public string text
        {
            get { return isDone ? m_text : ""; }
        }

        public string error
        {
            get { return isDone ? m_error : null; }
        }

        public void Dispose()
        {
            if (!m_cancel.IsCancellationRequested)
            {
                m_cancel.Cancel();
            }
        }

        private async Task Run(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(m_cancel.Token).ConfigureAwait(false);
                    m_text = Encoding.UTF8.GetString(body);
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            finally
            {
                request.Dispose();
            }
        }
    }
}
