/*
 * Hosts the workspace by building its view model, sizing the window to the screen's work area and
 * passing window events to the model. Loading starts the model's async initialization. Resizing
 * recomputes the table height and the sidebar width. A close while the model is busy is deferred
 * until its operation has been cancelled and has finished.
 */
using System;
using System.ComponentModel;
using System.Windows;
using WelviLin.Desktop.UI;

namespace WelviLin.Desktop
{
    public partial class MainWindow : Window
    {
        readonly WorkspaceViewModel _model;
        /// <summary>
        /// Set once a cancelled operation has finished, so the repeated Close passes straight
        /// through OnClosing.
        /// </summary>
        bool _closingAfterCancellation;

        public MainWindow(ProductInfo product)
        {
            InitializeComponent();
            _model = new WorkspaceViewModel(this, product);
            DataContext = _model;
            Title = "WelviLin " + product.Name;

            var workArea = SystemParameters.WorkArea;
            // Each size takes the smaller of the preferred value and the work area minus 24; on a
            // 1024-wide work area, Width becomes 1000 and MinWidth becomes 860.
            Width = Math.Min(1240, workArea.Width - 24);
            Height = Math.Min(840, workArea.Height - 24);
            MinWidth = Math.Min(860, workArea.Width - 24);
            MinHeight = Math.Min(600, workArea.Height - 24);

            Loaded += async (_, _) => await _model.InitializeAsync();
            SizeChanged += (_, _) =>
            {
                // The table gets the window height minus 430, but at least 230; an 800-high window
                // gives 370.
                _model.TableHeight = Math.Max(230, ActualHeight - 430);
                SidebarColumn.Width = new GridLength(ActualWidth < 1000 ? 184 : 210);
            };
            ContentRendered += (_, _) => TelemetryConsent.ShowIfNeeded(this, product);
            Closing += OnClosing;
            Closed += (_, _) => _model.Dispose();
        }

        void Minimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        void Maximize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
        }

        void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The first close is cancelled, the running operation is cancelled and awaited, and then
        /// Close runs again with the flag set so this handler returns at once.
        /// </summary>
        async void OnClosing(object? sender, CancelEventArgs e)
        {
            if (!_model.IsBusy || _closingAfterCancellation)
            {
                return;
            }

            e.Cancel = true;
            _model.CancelOperation();
            await _model.WaitForOperationAsync();
            _closingAfterCancellation = true;
            Close();
        }
    }
}
