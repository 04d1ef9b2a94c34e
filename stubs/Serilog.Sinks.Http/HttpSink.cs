// Stand-in for the sink and WriteTo.Http of the Serilog.Sinks.Http NuGet package (not served here):
// queues events (bounded, dropping when full) and posts them in the background as a JSON array,
// dropping a batch whose post fails; it never blocks or throws into the logging caller.
namespace Serilog.Sinks.Http
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Net.Http;
    using System.Text;
    using System.Threading;

    using Serilog.Core;
    using Serilog.Events;
    using Serilog.Formatting.Json;

    public sealed class HttpSink : ILogEventSink, IDisposable
    {
        private const int QueueLimit = 10000;
        private const int BatchLimit = 1000;
        private static readonly TimeSpan Period = TimeSpan.FromSeconds(2);

        private readonly string requestUri;
        private readonly ConcurrentQueue<LogEvent> queue = new ConcurrentQueue<LogEvent>();
        private readonly JsonFormatter formatter = new JsonFormatter(closingDelimiter: string.Empty, renderMessage: true);
        private readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Timer timer;
        private int count;

        public HttpSink(string requestUri)
        {
            this.requestUri = requestUri;
            this.timer = new Timer(_ => this.OnTick(), null, Period, Timeout.InfiniteTimeSpan);
        }

        public void Emit(LogEvent logEvent)
        {
            if (Interlocked.Increment(ref this.count) > QueueLimit)
            {
                Interlocked.Decrement(ref this.count); // queue full: the event is dropped
                return;
            }

            this.queue.Enqueue(logEvent);
        }

        private void OnTick()
        {
            this.Send(CancellationToken.None);
            try
            {
                this.timer.Change(Period, Timeout.InfiniteTimeSpan);
            }
            catch (ObjectDisposedException)
            {
                // disposed meanwhile
            }
        }

        private void Send(CancellationToken token)
        {
            while (!token.IsCancellationRequested && !this.queue.IsEmpty)
            {
                try
                {
                    var body = new StringWriter();
                    body.Write('[');
                    for (var i = 0; i < BatchLimit && this.queue.TryDequeue(out var logEvent); i++)
                    {
                        Interlocked.Decrement(ref this.count);
                        if (i > 0)
                        {
                            body.Write(',');
                        }

                        this.formatter.Format(logEvent, body);
                    }

                    body.Write(']');
                    var content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
                    // A failed or timed-out post loses its batch, because nothing is put back on
                    // the queue; the Serilog.Sinks.Http sink retries a failed batch with a backoff
                    // instead.
                    this.client.PostAsync(this.requestUri, content, token).GetAwaiter().GetResult().Dispose();
                }
                catch (Exception)
                {
                    // the post failed: the batch is dropped
                }
            }
        }

        public void Dispose()
        {
            this.timer.Dispose();
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
            {
                this.Send(timeout.Token); // flushes what is queued, once
            }

            this.client.Dispose();
        }
    }
}

namespace Serilog
{
    using Serilog.Configuration;
    using Serilog.Sinks.Http;

    public static class HttpSinkExtensions
    {
        public static LoggerConfiguration Http(this LoggerSinkConfiguration sinkConfiguration, string requestUri)
        {
            return sinkConfiguration.Sink(new HttpSink(requestUri));
        }
    }
}
