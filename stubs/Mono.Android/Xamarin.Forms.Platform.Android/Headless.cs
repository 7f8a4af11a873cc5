// Stand-in for the phone's screen and UI thread: the headless side of the Xamarin.Forms Android platform stand-in.
using System.Collections.Concurrent;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// What a driver (a test, a run) uses: answers for alerts and action sheets, every line the
    /// screen shows, and the app's single main thread.
    /// </summary>
    public static class Headless
    {
        /// <summary>(title, message, accept, cancel) => true for accept, asked off the main thread. Null: cancel where there is one, else accept.</summary>
        public static Func<string, string, string, string, bool> AlertAnswer;

        /// <summary>(title, cancel, destruction, buttons) => the button chosen. Null: cancel.</summary>
        public static Func<string, string, string, string[], string> ActionSheetAnswer;

        /// <summary>Raised (on the main thread) with every line printed: pages, alerts, action sheets, toasts, answers.</summary>
        public static event Action<string> Shown;

        private static readonly MainLoop _Main = new MainLoop();

        internal static bool IsMainThread => Thread.CurrentThread == _Main.Thread;

        /// <summary>Runs the action on the main thread; the task ends when the action's task does.</summary>
        public static Task RunOnMainThread(Func<Task> action) => RunOnMainThread<bool>(async () =>
        {
            await action();
            return true;
        });

        public static Task<T> RunOnMainThread<T>(Func<T> func) => RunOnMainThread<T>(() => Task.FromResult(func()));

        /// <summary>So that a lambda returning Task&lt;T&gt; (an alert, a pop) is awaited, not handed back.</summary>
        public static Task<T> RunOnMainThread<T>(Func<Task<T>> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    done.SetResult(await func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        internal static void Post(Action action) => _Main.Post(_ => action(), null);

        internal static void Print(string line)
        {
            Console.WriteLine(line);
            Shown?.Invoke(line);
        }

        /// <summary>
        /// The UI thread: runs posted work one item at a time, in order, with itself as the
        /// SynchronizationContext so awaits come back to it.
        /// </summary>
        private sealed class MainLoop : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _Queue = new();

            internal readonly Thread Thread;

            internal MainLoop()
            {
                Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                Thread.Start();
            }

            public override void Post(SendOrPostCallback d, object state) => _Queue.Add((d, state));

            public override SynchronizationContext CreateCopy() => this;

            private void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in _Queue.GetConsumingEnumerable())
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception e)
                    {
                        // A phone would crash; here the error is shown and the loop goes on.
                        Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                    }
                }
            }
        }
    }
}
