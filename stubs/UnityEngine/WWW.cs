// Stand-in for Unity's WWW: a real form POST; a coroutine that yields it waits until it is done.
// Every URL is sent to the host named by the setting WWW_SERVER_URL (default the stand-in game
// server, http://127.0.0.1:5080), keeping the URL's path and query.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();

        bool done;

        public WWW(string url, WWWForm form)
        {
            var server = new Uri(Environment.GetEnvironmentVariable("WWW_SERVER_URL") ?? "http://127.0.0.1:5080");
            var target = new UriBuilder(url) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
            var content = new FormUrlEncodedContent(form.fields);
            MainThread.BeginPending();
            Task.Run(() => Post(target, content));
        }

        async Task Post(Uri target, HttpContent content)
        {
            string body = "";
            string failure = null;
            try
            {
                using (var answer = await client.PostAsync(target, content))
                {
                    body = await answer.Content.ReadAsStringAsync();
                    if (!answer.IsSuccessStatusCode) failure = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            MainThread.Post(() =>
            {
                text = body;
                error = failure;
                done = true;
            });
            MainThread.EndPending();
        }

        /// <summary>Null when the request succeeded, else what went wrong.</summary>
        public string error { get; private set; }

        public string text { get; private set; }

        public override bool keepWaiting { get { return !done; } }
    }
}
