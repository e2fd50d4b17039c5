// Stands in for the websocket-sharp client (WebSocketSharp.WebSocket), because the served package's async calls use delegate BeginInvoke that .NET 10 does not support; built on System.Net.WebSockets.ClientWebSocket.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace WebSocketSharp
{
    public enum WebSocketState : ushort { Connecting = 0, Open = 1, Closing = 2, Closed = 3 }

    public class MessageEventArgs : EventArgs
    {
        private string data;
        internal MessageEventArgs(bool isText, byte[] rawData) { IsText = isText; RawData = rawData; }
        public byte[] RawData { get; private set; }
        public bool IsText { get; private set; }
        public string Data { get { return data ?? (data = IsText ? Encoding.UTF8.GetString(RawData) : "Binary"); } }
    }

    public class ErrorEventArgs : EventArgs
    {
        internal ErrorEventArgs(string message) { Message = message; }
        public string Message { get; private set; }
    }

    public class CloseEventArgs : EventArgs
    {
        internal CloseEventArgs(ushort code, string reason) { Code = code; Reason = reason; }
        public ushort Code { get; private set; }
        public string Reason { get; private set; }
    }

    public class WebSocket
    {
        private const int WaitMs = 5000;
        private const ushort NoStatus = 1005, Abnormal = 1006;
        [ThreadStatic] private static bool inEvent;
        private readonly string url;
        private readonly object gate = new object();
        private readonly ClientWebSocket socket = new ClientWebSocket();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private Task sendTail = Task.CompletedTask, loop;
        private volatile WebSocketState state = WebSocketState.Connecting;
        private CloseEventArgs ownClose;
        private int closeRaised;

        public WebSocket(string url)
        {
            if (url == null) throw new ArgumentNullException("url");
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "ws" && uri.Scheme != "wss")) throw new ArgumentException("Not a WebSocket URL: " + url, "url");
            this.url = url;
        }

        public event EventHandler OnOpen;
        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler<ErrorEventArgs> OnError;
        public event EventHandler<CloseEventArgs> OnClose;

        public WebSocketState ReadyState { get { return state; } }
        public bool IsAlive { get { return state == WebSocketState.Open && socket.State == System.Net.WebSockets.WebSocketState.Open; } }

        public void ConnectAsync() { lock (gate) { if (loop == null && ownClose == null) loop = Task.Run(Run); } }

        public void Send(string data) { SendText(data).Wait(); }

        public void SendAsync(string data, Action<bool> completed)
        {
            SendText(data).ContinueWith(t => { if (completed != null) Emit(() => completed(t.Result), "a send callback"); }, TaskScheduler.Default);
        }

        public void Close()
        {
            Task done = CloseWith(NoStatus, "");
            if (!inEvent) done.Wait(WaitMs + 1000);   // like websocket-sharp, Close() waits for the close to finish
        }

        public void CloseAsync() { CloseWith(NoStatus, ""); }

        private async Task Run()
        {
            try { await socket.ConnectAsync(new Uri(HostMap.Map(url)), cancel.Token); }
            catch (Exception)
            {
                state = WebSocketState.Closed;
                if (ownClose == null) Error("An exception has occurred while connecting.");
                RaiseClose(ownClose ?? new CloseEventArgs(Abnormal, "An exception has occurred while connecting."));
                return;
            }
            lock (gate) { if (ownClose == null) state = WebSocketState.Open; }
            if (state != WebSocketState.Open) { socket.Abort(); state = WebSocketState.Closed; RaiseClose(ownClose); return; }
            Emit(() => { EventHandler h = OnOpen; if (h != null) h(this, EventArgs.Empty); }, "an OnOpen event");
            byte[] buffer = new byte[16384];
            MemoryStream message = new MemoryStream();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        ushort code = r.CloseStatus == null ? NoStatus : (ushort)r.CloseStatus.Value;
                        lock (gate) state = WebSocketState.Closing;
                        if (socket.State == System.Net.WebSockets.WebSocketState.CloseReceived) await SendClose(code, r.CloseStatusDescription);   // echo it
                        state = WebSocketState.Closed;
                        RaiseClose(ownClose ?? new CloseEventArgs(code, r.CloseStatusDescription ?? ""));
                        return;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    MessageEventArgs e = new MessageEventArgs(r.MessageType == WebSocketMessageType.Text, message.ToArray());
                    message.SetLength(0);
                    if (state == WebSocketState.Open)
                        Emit(() => { EventHandler<MessageEventArgs> h = OnMessage; if (h != null) h(this, e); }, "an OnMessage event");
                }
            }
            catch (Exception)
            {
                state = WebSocketState.Closed;
                RaiseClose(ownClose ?? new CloseEventArgs(Abnormal, "An exception has occurred while receiving."));
            }
            finally { socket.Dispose(); }
        }

        private Task CloseWith(ushort code, string reason)
        {
            lock (gate)
            {
                if (ownClose != null || state == WebSocketState.Closing || state == WebSocketState.Closed) return loop ?? Task.CompletedTask;
                ownClose = new CloseEventArgs(code, reason);
                if (state == WebSocketState.Connecting)
                {
                    if (loop == null) state = WebSocketState.Closed; else cancel.Cancel();
                    return loop ?? Task.CompletedTask;
                }
                state = WebSocketState.Closing;
            }
            cancel.CancelAfter(WaitMs);   // the receive loop gives up on a silent server after WaitMs
            SendClose(code, reason);
            return loop;
        }

        private Task<bool> SendClose(ushort code, string reason)
        {
            return Enqueue(async () =>
            {
                try { await socket.CloseOutputAsync(code == NoStatus ? WebSocketCloseStatus.Empty : (WebSocketCloseStatus)code, code == NoStatus ? null : reason, CancellationToken.None); }
                catch (Exception) { }
                return true;
            });
        }

        private Task<bool> SendText(string data)
        {
            if (data == null) { Error("'data' is null."); return Task.FromResult(false); }
            if (state != WebSocketState.Open) { Error("The WebSocket connection isn't open."); return Task.FromResult(false); }
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            return Enqueue(async () =>
            {
                if (state != WebSocketState.Open) { Error("The WebSocket connection closed before the data was sent."); return false; }
                try { await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None); return true; }
                catch (Exception) { Error("An exception has occurred while sending data."); return false; }
            });
        }

        private Task<bool> Enqueue(Func<Task<bool>> work)
        {
            Task<bool> next;
            lock (gate) sendTail = next = sendTail.ContinueWith(t => work(), TaskScheduler.Default).Unwrap();
            return next;
        }

        // Handlers run on the calling (receive or send) thread; their exceptions go to OnError, as websocket-sharp does.
        private void Emit(Action raise, string what)
        {
            bool was = inEvent;
            try { inEvent = true; raise(); }
            catch (Exception) { if (what != null) Error("An exception has occurred during " + what + "."); }
            finally { inEvent = was; }
        }

        private void Error(string message)
        {
            Emit(() => { EventHandler<ErrorEventArgs> h = OnError; if (h != null) h(this, new ErrorEventArgs(message)); }, null);
        }

        private void RaiseClose(CloseEventArgs e)
        {
            if (Interlocked.Exchange(ref closeRaised, 1) == 0)
                Emit(() => { EventHandler<CloseEventArgs> h = OnClose; if (h != null) h(this, e); }, "an OnClose event");
        }
    }
}
