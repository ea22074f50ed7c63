// Stand-in for the host platform's start, which MAUI leaves to the device: a main (UI) thread
// with its dispatcher, a real MauiApp built on plain net10.0 with device stand-ins in its services
// (IPreferences, ISecureStorage, IGeolocation), and the Application's handler with a MauiContext.
// Tests and the example call Host.Start once and run their UI work on the main thread through
// Host.Run, as an app's code runs on its UI thread; Host.Show puts a page in a window.
using System.Collections.Concurrent;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;

namespace SolmeTix.Stubs
{
    public static class Host
    {
        private static readonly object _lock = new object();
        private static MainThread _mainThread;

        public static MauiApp App { get; private set; }

        public static DeviceGeolocation Geolocation { get; } = new DeviceGeolocation();

        /// <summary>True on the host's main thread.</summary>
        public static bool IsMainThread => Thread.CurrentThread == _mainThread?.Thread;

        /// <summary>Starts the main thread, builds the MauiApp and creates the Application, once.</summary>
        public static void Start()
        {
            lock (_lock)
            {
                if (_mainThread != null)
                    return;

                _mainThread = new MainThread();
                DispatcherProvider.SetCurrent(new MainDispatcherProvider(new MainDispatcher(_mainThread)));
                _mainThread.Send(() =>
                {
                    var builder = MauiApp.CreateBuilder();
                    builder.UseMauiApp<HostApplication>();
                    builder.Services.AddSingleton<IPreferences>(new DevicePreferences());
                    builder.Services.AddSingleton<ISecureStorage>(new DeviceSecureStorage());
                    builder.Services.AddSingleton<IGeolocation>(Geolocation);
                    App = builder.Build();
                    var application = App.Services.GetService(typeof(IApplication)) as Application;
                    application.Handler = new ViewHandlerStandIn(null, new MauiContext(App.Services));
                });
            }
        }

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Run(Action action)
        {
            Start();
            _mainThread.Send(action);
        }

        /// <summary>Runs the asynchronous work on the main thread, its continuations too, and waits for it.</summary>
        public static void Run(Func<Task> work)
        {
            Task task = null;
            Run(() => { task = work(); });
            task.GetAwaiter().GetResult();
        }

        /// <summary>Shows the page in a new window of the app, as the platform does at start.</summary>
        public static Window Show(Page page)
        {
            var application = (HostApplication)Application.Current;
            ViewHandlerStandIn.Attach(page);
            application.Page = page;
            return (Window)((IApplication)application).CreateWindow(new ActivationState(new MauiContext(App.Services)));
        }

        private class HostApplication : Application
        {
            public Page Page;

            protected override Window CreateWindow(IActivationState activationState)
            {
                return new Window(Page);
            }
        }

        /// <summary>A thread that runs what is posted to it, one at a time, as a UI thread does.</summary>
        private class MainThread : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

            public MainThread()
            {
                Thread = new Thread(Loop) { IsBackground = true, Name = "Main" };
                Thread.Start();
            }

            public Thread Thread { get; }

            public override void Post(SendOrPostCallback d, object state)
            {
                Post(() => d(state));
            }

            public void Post(Action action)
            {
                _queue.Add(action);
            }

            public void Send(Action action)
            {
                if (Thread.CurrentThread == Thread)
                {
                    action();
                    return;
                }

                var done = new TaskCompletionSource();
                Post(() =>
                {
                    try
                    {
                        action();
                        done.SetResult();
                    }
                    catch (Exception e)
                    {
                        done.SetException(e);
                    }
                });
                done.Task.GetAwaiter().GetResult();
            }

            private void Loop()
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                    }
                }
            }
        }

        private class MainDispatcherProvider : IDispatcherProvider
        {
            private readonly IDispatcher _dispatcher;

            public MainDispatcherProvider(IDispatcher dispatcher)
            {
                _dispatcher = dispatcher;
            }

            public IDispatcher GetForCurrentThread()
            {
                return _dispatcher;
            }
        }

        private class MainDispatcher : IDispatcher
        {
            private readonly MainThread _mainThread;

            public MainDispatcher(MainThread mainThread)
            {
                _mainThread = mainThread;
            }

            public bool IsDispatchRequired => Thread.CurrentThread != _mainThread.Thread;

            public bool Dispatch(Action action)
            {
                _mainThread.Post(action);
                return true;
            }

            public bool DispatchDelayed(TimeSpan delay, Action action)
            {
                Task.Delay(delay).ContinueWith(_ => _mainThread.Post(action));
                return true;
            }

            public IDispatcherTimer CreateTimer()
            {
                return new MainDispatcherTimer(_mainThread);
            }
        }

        /// <summary>Ticks on the main thread every Interval while running.</summary>
        private class MainDispatcherTimer : IDispatcherTimer
        {
            private readonly MainThread _mainThread;
            private System.Threading.Timer _timer;

            public MainDispatcherTimer(MainThread mainThread)
            {
                _mainThread = mainThread;
            }

            public TimeSpan Interval { get; set; }

            public bool IsRepeating { get; set; } = true;

            public bool IsRunning => _timer != null;

            public event EventHandler Tick;

            public void Start()
            {
                Stop();
                var timer = new System.Threading.Timer(_ => _mainThread.Post(OnTick));
                _timer = timer;
                timer.Change(Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            }

            public void Stop()
            {
                _timer?.Dispose();
                _timer = null;
            }

            private void OnTick()
            {
                if (!IsRunning)
                    return;
                if (!IsRepeating)
                    Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
