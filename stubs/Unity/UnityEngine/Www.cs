// Stand-in for Unity's WWW (real HTTP through HttpClient: GET, or POST with the form's fields),
// WWWForm, and the yield instructions coroutines wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingFor;
        internal float resumeAt;
    }

    /// <summary>Waits in game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW
    {
        /// <summary>
        /// Each request gives up after ten seconds in this stub, unlike Unity's WWW, which sets no
        /// timeout of its own; a timed-out request ends with its message in error.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        string textValue = "";
        string errorValue;

        public string url { get; private set; }

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Run(form == null
                ? new HttpRequestMessage(HttpMethod.Get, url)
                : new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) });
        }

        async Task Run(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    textValue = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) errorValue = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorValue = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        /// <summary>Blocks until the answer is in: a coroutine waiting on this resumes with it done.</summary>
        internal void Wait() { try { task.Wait(TimeSpan.FromSeconds(15)); } catch (Exception) { } }

        public bool isDone { get { return task.IsCompleted; } }
        public string text { get { return isDone ? textValue : ""; } }
        public string error { get { return isDone ? errorValue : null; } }

        /// <summary>Pictures are not decoded: a blank texture stands for the one downloaded.</summary>
        public Texture2D texture { get { return new Texture2D(2, 2) { name = url }; } }
    }
}
