// Stand-in for BestHTTP's HTTPRequest: a real HTTP request over one shared HttpClient, its callback delivered on the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.method = method;
            this.callback = callback;
            Timeout = TimeSpan.FromSeconds(60);
            State = HTTPRequestStates.Initial;
        }

        /// <summary>Longest time the whole request may take before it ends in TimedOut.</summary>
        public TimeSpan Timeout { get; set; }

        public HTTPRequestStates State { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>A form field; the fields are sent url-encoded as the request's body.</summary>
        public void AddField(string name, string value)
        {
            fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
        }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            MainThread.BeginPending();
            Task.Run(Run);
            return this;
        }

        async Task Run()
        {
            HTTPResponse response = null;
            HTTPRequestStates state;
            Exception error = null;
            using (var cancel = new CancellationTokenSource(Timeout))
            {
                try
                {
                    var message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
                    if (fields.Count > 0) message.Content = new FormUrlEncodedContent(fields);
                    foreach (var h in headers)
                    {
                        // The body is always the url-encoded form, whatever Content-Type the caller names.
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                        message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (var answer = await client.SendAsync(message, cancel.Token))
                    {
                        byte[] data = await answer.Content.ReadAsByteArrayAsync(cancel.Token);
                        response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, data);
                    }
                    state = HTTPRequestStates.Finished;
                }
                catch (OperationCanceledException e) when (cancel.IsCancellationRequested)
                {
                    // In this stub a slow connect also ends in TimedOut once Timeout passes,
                    // because there is no separate connect limit; BestHTTP reports a connect that
                    // exceeds its ConnectTimeout as ConnectionTimedOut.
                    state = HTTPRequestStates.TimedOut;
                    error = e;
                }
                catch (Exception e)
                {
                    state = HTTPRequestStates.Error;
                    error = e;
                }
            }
            MainThread.Post(() =>
            {
                State = state;
                Exception = error;
                if (callback != null) callback(this, response);
            });
            MainThread.EndPending();
        }
    }
}
