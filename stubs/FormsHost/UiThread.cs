// Stands in for the phone's main (UI) thread: one thread running posted work in order, with a SynchronizationContext so awaits started on it come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace FormsHost
{
    internal sealed class UiThread
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int pending;

        public UiThread(Action<Exception> onUnhandled)
        {
            Context = new UiSynchronizationContext(this);
            thread = new Thread(() =>
            {
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        SynchronizationContext.SetSynchronizationContext(Context);
                        work.Callback(work.State);
                    }
                    catch (Exception e)
                    {
                        // The exception is recorded and the loop goes on to the next work. On
                        // Android, an exception left unhandled on the main thread ends the app.
                        onUnhandled(e);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref pending);
                    }
                }
            })
            {
                IsBackground = true,
                Name = "FormsHost UI thread",
            };
            thread.Start();
        }

        public SynchronizationContext Context { get; }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>Work posted and not yet finished (the one running included).</summary>
        public int Pending => Volatile.Read(ref pending);

        public void Post(SendOrPostCallback callback, object state)
        {
            Interlocked.Increment(ref pending);
            queue.Add((callback, state));
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            readonly UiThread ui;

            public UiSynchronizationContext(UiThread ui)
            {
                this.ui = ui;
            }

            public override void Post(SendOrPostCallback d, object state) => ui.Post(d, state);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (ui.IsCurrent)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    ui.Post(_ =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    }, null);
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
