/*
 * Starts the desktop application with failure reporting attached before the main window is created
 * and shown. DesktopDiagnostics attaches one set of handlers for UI-thread, process-wide and
 * unobserved task exceptions. Each handler passes a label and the exception text to Write. The
 * first two handlers also show a single error dialog through ShowFailure.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace WelviLin.Desktop
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Handlers are attached before the base startup runs and before the window is built.
            DesktopDiagnostics.Register(this);

            base.OnStartup(e);
            MainWindow = new MainWindow(ProductInfo.Current);
            MainWindow.Show();
        }
    }

    internal static partial class DesktopDiagnostics
    {
        static readonly object Gate = new();
        static bool _registered;
        /// <summary>
        /// Stays 0 until the first failure dialog; ShowFailure sets it to 1 atomically, so a UI
        /// failure followed by a process failure still produces only one dialog.
        /// </summary>
        static int _fatalShown;

        /// <summary>
        /// Resolves under the user's local application data, then a fixed folder, then the current
        /// product Name, then Logs.
        /// </summary>
        internal static string LogDirectory => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "WelviLin",
            ProductInfo.Current.Name,
            "Logs");

        internal static string LogPath => Path.Combine(LogDirectory, "desktop.log");

        public static void Register(Application application)
        {
            // Repeated calls return here, so no handler is attached twice.
            if (_registered)
            {
                return;
            }

            _registered = true;
            Write(
                "Starting",
                $"WelviLin {ProductInfo.Current.Name} {ProductInfo.Version}; " +
                $"OS {Environment.OSVersion.VersionString}; " +
                $"runtime {Environment.Version}; x64={Environment.Is64BitProcess}");

            application.DispatcherUnhandledException += (_, e) =>
            {
                Write("UI failure", e.Exception.ToString());
                // Marking the exception handled stops the dispatcher's default crash path; the
                // blocking dialog is shown first, then the app exits with code 1.
                e.Handled = true;
                ShowFailure(e.Exception);
                application.Shutdown(1);
            };

            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            {
                // ExceptionObject need not be an Exception: a null becomes "Unknown error", and
                // any non-Exception value is written but shows no dialog.
                Write("Process failure", e.ExceptionObject?.ToString() ?? "Unknown error");
                if (e.ExceptionObject is Exception exception)
                {
                    ShowFailure(exception);
                }
            };

            TaskScheduler.UnobservedTaskException += (_, e) =>
            {
                Write("Background failure", e.Exception.ToString());
                // Marking it observed stops the task exception from being treated as unhandled, so
                // the app keeps running without a dialog.
                e.SetObserved();
            };
        }

        static void ShowFailure(Exception exception)
        {
            // Exchange returns the previous value, so only the first caller sees 0 and continues.
            if (Interlocked.Exchange(ref _fatalShown, 1) != 0)
            {
                return;
            }

            try
            {
                MessageBox.Show(
                    "WelviLin could not continue this operation. Please reopen the app.\n\n" +
                    $"{exception.GetBaseException().Message}\n\n" +
                    $"Details were saved locally, if writable:\n{LogPath}\n\n" +
                    "No diagnostic information was sent to WelviLin.",
                    "WelviLin " + ProductInfo.Current.Name,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            catch
            {
                // The log write remains the final fallback.
            }
        }
    }
}
