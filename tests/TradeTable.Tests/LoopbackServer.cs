/*
 * Serves the request tests. Each instance listens on a free loopback port and records the method,
 * raw URL and X-MBX-APIKEY header of every request. It answers from its queue of status-and-body
 * replies, and with 404 once the queue is empty. The assembly attribute turns off parallel test
 * runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TradeTable.Tests
{
    /// <summary>
    /// An HTTP listener on 127.0.0.1 that records each request and answers with the next queued
    /// reply.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Queue<(int Status, string Body)> replies;

        public ConcurrentQueue<(string Method, string RawUrl, string ApiKey)> Requests = new ConcurrentQueue<(string, string, string)>();

        public string Url { get; }

        public LoopbackServer(params (int Status, string Body)[] replies)
        {
            this.replies = new Queue<(int, string)>(replies);
            // Port 0 asks the system for a free port, and the probe is stopped at once so
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // The serve loop runs in the background, and the listener is already started, so
            // requests can be sent as soon as the constructor returns.
            Task.Run(ServeAsync);
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Dispose closes the listener, which makes GetContextAsync throw and ends the
                    // loop.
                    return;
                }
                // The request is recorded before the reply is written, so by the time a client
                // call returns, its request is already in Requests.
                Requests.Enqueue((context.Request.HttpMethod, context.Request.RawUrl, context.Request.Headers["X-MBX-APIKEY"]));
                var (status, body) = replies.Count > 0 ? replies.Dequeue() : (404, string.Empty);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
