// Stand-in for BestHTTP's WebSocket: a real socket over ClientWebSocket, its callbacks delivered on the frame loop.
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

    public class WebSocket
    {
        static readonly TimeSpan PingInterval = TimeSpan.FromSeconds(5);

        readonly Uri uri;
        readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        readonly List<Hold> holds = new List<Hold>();
        ClientWebSocket socket;
        bool opening;
        bool closing;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;

        /// <summary>Sends pings to keep the connection alive; read when the connection starts, which
        /// is on the next frame after Open(), so it may be set just after Open().</summary>
        public bool StartPingThread { get; set; }

        /// <summary>True from OnOpen until the socket closes or fails (as seen on the frame loop).</summary>
        public bool IsOpen { get; private set; }

        public WebSocket(Uri uri)
        {
            this.uri = uri;
        }

        public void Open()
        {
            if (opening || IsOpen) return;
            opening = true;
            closing = false;
            MainThread.BeginPending();
            MainThread.Post(() =>
            {
                var s = new ClientWebSocket();
                if (StartPingThread)
                {
                    // Each send holds one pending count, ended once by whichever comes first: the
                    // next received message (EndHolds), the end of the receive loop, or the 2 s
                    // timer. BestHTTP never holds back the frame loop.
                    s.Options.KeepAliveInterval = PingInterval;
                    s.Options.KeepAliveTimeout = TimeSpan.FromSeconds(30);
                }
                else
                {
                    s.Options.KeepAliveInterval = TimeSpan.Zero;
                }
                socket = s;
                Task.Run(() => Connect(s));
            });
        }

        async Task Connect(ClientWebSocket s)
        {
            try
            {
                await s.ConnectAsync(uri, CancellationToken.None);
            }
            catch (Exception e)
            {
                MainThread.Post(() => { opening = false; Raise(e); });
                MainThread.EndPending();
                s.Dispose();
                return;
            }
            MainThread.Post(() =>
            {
                opening = false;
                // Closed before it opened: close it now.
                if (closing) { CloseSocket(s); return; }
                IsOpen = true;
                if (OnOpen != null) OnOpen(this);
            });
            MainThread.EndPending();
            await Receive(s);
        }

        async Task Receive(ClientWebSocket s)
        {
            var buffer = new byte[8192];
            var text = new List<byte>();
            try
            {
                while (true)
                {
                    var result = await s.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (s.State == WebSocketState.CloseReceived)
                            await Guarded(() => s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None));
                        ushort code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
                        string reason = result.CloseStatusDescription ?? "";
                        MainThread.Post(() =>
                        {
                            if (socket == s) IsOpen = false;
                            if (OnClosed != null) OnClosed(this, code, reason);
                        });
                        break;
                    }
                    // Every frame, binary ones included, is gathered and decoded as UTF-8 text for
                    // OnMessage. BestHTTP hands binary messages to a separate OnBinary callback
                    // instead.
                    for (int i = 0; i < result.Count; i++) text.Add(buffer[i]);
                    if (!result.EndOfMessage) continue;
                    string message = Encoding.UTF8.GetString(text.ToArray());
                    text.Clear();
                    MainThread.Post(() => { if (OnMessage != null) OnMessage(this, message); });
                    EndHolds();
                }
            }
            catch (Exception e)
            {
                MainThread.Post(() =>
                {
                    if (socket == s) IsOpen = false;
                    // A socket that this side closed reports its end as a close, not an error.
                    if (closing) { if (OnClosed != null) OnClosed(this, 1000, ""); }
                    else if (OnError != null) OnError(this, e);
                });
            }
            EndHolds();
            s.Dispose();
        }

        void Raise(Exception e)
        {
            IsOpen = false;
            if (OnError != null) OnError(this, e);
        }

        async Task Guarded(Func<Task> send)
        {
            await sendLock.WaitAsync();
            try { await send(); }
            finally { sendLock.Release(); }
        }

        /// <summary>Sends a text message; the frame loop waits for the next message (at most 2 s of
        /// real time) before it advances simulated time.</summary>
        public void Send(string message)
        {
            var s = socket;
            if (s == null || s.State != WebSocketState.Open) return;
            var hold = new Hold();
            lock (holds) holds.Add(hold);
            MainThread.BeginPending();
            Task.Delay(2000).ContinueWith(_ => hold.End());
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            Task.Run(async () =>
            {
                try
                {
                    await Guarded(() => s.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None));
                }
                catch (Exception e)
                {
                    MainThread.Post(() => Raise(e));
                }
            });
        }

        /// <summary>Starts the closing handshake; OnClosed follows when it ends.</summary>
        public void Close()
        {
            closing = true;
            IsOpen = false;
            var s = socket;
            if (s != null && s.State == WebSocketState.Open) CloseSocket(s);
        }

        void CloseSocket(ClientWebSocket s)
        {
            Task.Run(async () =>
            {
                try
                {
                    await Guarded(() => s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None));
                }
                catch (Exception)
                {
                    s.Abort();
                }
            });
        }

        void EndHolds()
        {
            Hold[] ended;
            lock (holds) { ended = holds.ToArray(); holds.Clear(); }
            foreach (var h in ended) h.End();
        }

        class Hold
        {
            int done;

            public void End()
            {
                // The exchange lets End count only once, so the timer and EndHolds can both call
                // it and EndPending still matches the single BeginPending of the send.
                if (Interlocked.Exchange(ref done, 1) == 0) MainThread.EndPending();
            }
        }
    }
}
