// Stand-in for the phone (the device), part of the test host: the UI thread, its dispatcher and timers.
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace RenriRen.Host;

/// <summary>The host's UI thread: one thread, a work queue, and a SynchronizationContext so awaits come back to it.</summary>
public sealed class UiLoop
{
    static UiLoop main;
    /// <summary>The loop the device services treat as the main thread (started by DeviceServices.Install).</summary>
    public static UiLoop Main => main ??= new UiLoop().Start();

    readonly BlockingCollection<Action> queue = new();
    readonly SynchronizationContext context;
    long lastWork = Stopwatch.GetTimestamp();
    int busy;
    Thread thread;

    /// <summary>Exceptions thrown by work on the loop (also printed to standard error).</summary>
    public ConcurrentQueue<Exception> Errors { get; } = new();

    public UiLoop() => context = new UiSyncContext(this);

    public bool IsUiThread => Thread.CurrentThread == thread;

    /// <summary>Starts Run on a new background thread.</summary>
    public UiLoop Start()
    {
        var started = new ManualResetEventSlim();
        thread = new Thread(() => { started.Set(); Run(); }) { IsBackground = true, Name = "UI" };
        thread.Start();
        started.Wait();
        return this;
    }

    /// <summary>Runs the queue on the calling thread until the process ends.</summary>
    public void Run()
    {
        thread = Thread.CurrentThread;
        SynchronizationContext.SetSynchronizationContext(context);
        foreach (var work in queue.GetConsumingEnumerable())
        {
            Interlocked.Increment(ref busy);
            try { work(); }
            catch (Exception e) { Errors.Enqueue(e); Console.Error.WriteLine("[error] " + e); }
            finally { Interlocked.Decrement(ref busy); Interlocked.Exchange(ref lastWork, Stopwatch.GetTimestamp()); }
        }
    }

    public void Post(Action work) { Interlocked.Exchange(ref lastWork, Stopwatch.GetTimestamp()); queue.Add(work); }

    /// <summary>Runs the work on the loop and waits for it (inline when already on the loop); 30 s at most.</summary>
    public T Invoke<T>(Func<T> work)
    {
        if (IsUiThread) return work();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(() => { try { done.SetResult(work()); } catch (Exception e) { done.SetException(e); } });
        if (!((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30))) throw new TimeoutException("The UI thread did not answer within 30 s.");
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action work) => Invoke(() => { work(); return true; });

    /// <summary>Starts async work on the loop; the returned task ends when that work does.</summary>
    public Task<T> InvokeAsync<T>(Func<Task<T>> work)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(async () => { try { done.SetResult(await work()); } catch (Exception e) { done.SetException(e); } });
        return done.Task;
    }

    public Task InvokeAsync(Func<Task> work) => InvokeAsync(async () => { await work(); return true; });

    /// <summary>
    /// Waits until the queue has been empty and the last HTTP answer came <paramref name="quiet"/> (default 250 ms)
    /// ago with no request in flight, or until <paramref name="timeout"/> (default 10 s). Returns false on timeout.
    /// </summary>
    public bool WaitIdle(TimeSpan? quiet = null, TimeSpan? timeout = null)
    {
        var q = quiet ?? TimeSpan.FromMilliseconds(250);
        var end = Stopwatch.GetTimestamp() + (long)((timeout ?? TimeSpan.FromSeconds(10)).TotalSeconds * Stopwatch.Frequency);
        while (Stopwatch.GetTimestamp() < end)
        {
            var idleFor = Stopwatch.GetElapsedTime(Math.Max(Interlocked.Read(ref lastWork), HttpInFlight.LastAnswer));
            if (queue.Count == 0 && busy == 0 && HttpInFlight.Count == 0 && idleFor >= q) return true;
            Thread.Sleep(20);
        }
        return false;
    }

    sealed class UiSyncContext(UiLoop loop) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => loop.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => loop.Invoke(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }
}

/// <summary>Counts HttpClient requests in flight (through the runtime's diagnostics events) so idle waits for answers.</summary>
static class HttpInFlight
{
    static int count;
    static long lastAnswer;
    static IDisposable listening;
    public static int Count => Volatile.Read(ref count);
    /// <summary>When the last answer came (a Stopwatch timestamp).</summary>
    public static long LastAnswer => Interlocked.Read(ref lastAnswer);

    public static void Listen() => listening ??= DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(l =>
    {
        if (l.Name == "HttpHandlerDiagnosticListener")
            l.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
            {
                if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref count);
                else if (e.Key == "System.Net.Http.Response") { Interlocked.Exchange(ref lastAnswer, Stopwatch.GetTimestamp()); Interlocked.Decrement(ref count); }
            }), name => name is "System.Net.Http.Request" or "System.Net.Http.Response");
    }));

    sealed class Observer<T>(Action<T> next) : IObserver<T>
    {
        public void OnNext(T value) => next(value);
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }
}

/// <summary>MAUI's dispatcher over the UI loop; every thread gets it, so work from any thread lands on the loop.</summary>
public sealed class UiDispatcher(UiLoop loop) : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => !loop.IsUiThread;
    public bool Dispatch(Action action) { loop.Post(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Timer t = null;
        t = new Timer(_ => { t.Dispose(); loop.Post(action); }, null, delay, Timeout.InfiniteTimeSpan);
        return true;
    }
    public IDispatcherTimer CreateTimer() => new UiTimer(loop);
    public IDispatcher GetForCurrentThread() => this;

    sealed class UiTimer(UiLoop loop) : IDispatcherTimer
    {
        Timer timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            var period = IsRepeating ? Interval : Timeout.InfiniteTimeSpan;
            timer = new Timer(_ => loop.Post(() =>
            {
                if (timer == null) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, period);
        }

        public void Stop() { timer?.Dispose(); timer = null; }
    }
}
