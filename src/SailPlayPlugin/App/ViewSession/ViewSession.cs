using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// The plug-in's own WPF UI thread and the one window it shows at a time.
    /// Initialize, Close and Shutdown touch no PresentationFramework type, so they run under Mono too.
    /// </summary>
    public sealed class ViewSession
    {
        /// <summary>
        /// This is static because one UI thread serves the session. It is assigned on that thread
        /// before Initialize returns.
        /// </summary>
        private static Dispatcher _dispatcher;

        /// <summary>
        /// It starts set, so waiting with nothing shown returns at once.
        /// </summary>
        private readonly ManualResetEventSlim _closed = new ManualResetEventSlim(true);
        private object _window;

        public static ViewSession Current { get; } = new ViewSession();

        public static void Initialize()
        {
            using (var started = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    _dispatcher.UnhandledException += (s, e) =>
                    {
                        // UI-thread errors are logged and marked handled so the dispatcher loop
                        // keeps running.
                        Log.Error(e.Exception, e.Exception.Message);
                        e.Handled = true;
                    };
                    started.Set();
                    Dispatcher.Run();
                })
                {
                    // As a background thread it does not keep the process alive.
                    IsBackground = true,
                    Name = "SailPlayPlugin.ViewSession",
                };
                // WPF windows require an STA thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // Blocks until _dispatcher is assigned, so a ShowView that follows finds it.
                started.Wait();
            }
        }

        public static void Shutdown()
        {
            Current.Close();
            _dispatcher?.InvokeShutdown();
            _dispatcher = null;
        }

        /// <summary>
        /// Shows the generated window in place of the current one; from outside the UI thread waits until the session is closed.
        /// </summary>
        public void ShowView(Func<Window> generator)
        {
            // On the UI thread, waiting would block the dispatcher that must close the window.
            // Calls made there, such as from a window's model, return at once.
            var outside = !_dispatcher.CheckAccess();
            if (outside)
            {
                // Reset happens before Invoke, so a Close during showing still releases the wait.
                _closed.Reset();
            }

            _dispatcher.Invoke(() => Show(generator()));

            if (outside)
            {
                _closed.Wait();
            }
        }

        public void Close()
        {
            // The exchange ensures only one caller closes a given window.
            var window = Interlocked.Exchange(ref _window, null);
            if (window != null)
            {
                // Invoke(Delegate, ...): Mono's WindowsBase has no Invoke(Action).
                _dispatcher?.Invoke(new Action<object>(CloseWindow), window);
            }
            // This is set even when no window is shown, releasing any waiter.
            _closed.Set();
        }

        private void Show(Window window)
        {
            // The previous window is closed after the new one is shown. Its Closed handler finds
            // _window holding the new window, so the session stays open.
            var previous = Interlocked.Exchange(ref _window, window);
            window.Closed += (s, e) =>
            {
                // Closed by the operator or by its model: the session ends with it.
                if (Interlocked.CompareExchange(ref _window, null, s) == s)
                {
                    _closed.Set();
                }
            };
            window.Show();
            (previous as Window)?.Close();
        }

        private static void CloseWindow(object window)
        {
            ((Window)window).Close();
        }
    }
}
