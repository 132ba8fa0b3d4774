/*
 * Holds the main window's state while DuplicateScanner scans the user's Downloads folder on a pool
 * thread and its groups are turned into rows for the list. One cancellation source is shared by
 * the scan, CancelOperation and Dispose. The running scan task is kept so that closing code can
 * cancel it and then wait for it to end.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WelviLin.Desktop.Backend;

namespace WelviLin.Desktop.UI;

/// <summary>The main window's state: the duplicate scan of the user's Downloads folder.</summary>
public sealed class WorkspaceViewModel : INotifyPropertyChanged, IDisposable
{
    readonly Window _owner;
    readonly ProductInfo _product;
    readonly CancellationTokenSource _cancellation = new();
    /// <summary>
    /// Starts as a completed task, so waiting before InitializeAsync has run returns at once.
    /// </summary>
    Task _operation = Task.CompletedTask;
    double _tableHeight;
    bool _isBusy;

    public WorkspaceViewModel(Window owner, ProductInfo product)
    {
        _owner = owner;
        _product = product;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public ObservableCollection<DuplicateRow> Duplicates { get; } = new();

    public double TableHeight
    {
        get => _tableHeight;
        set => Set(ref _tableHeight, value);
    }

    public bool IsBusy
    {
        get => _isBusy;
        private set => Set(ref _isBusy, value);
    }

    /// <summary>Scans Downloads off the UI thread, then lists what it found.</summary>
    public async Task InitializeAsync()
    {
        var folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        var token = _cancellation.Token;
        // The token is also passed to Task.Run, so a scan cancelled before it starts ends as
        // cancelled without running.
        var scan = Task.Run(() => DuplicateScanner.Scan(folder, token), token);
        _operation = scan;
        IsBusy = true;
        try
        {
            // When this is awaited from the UI thread, execution resumes there, so rows are added
            // to the bound collection on that thread.
            foreach (var row in DuplicateRow.FromGroups(await scan))
            {
                Duplicates.Add(row);
            }
        }
        catch (OperationCanceledException)
        {
            // Cancelled by closing the window, which shows nothing more.
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            MessageBox.Show(
                _owner,
                $"The Downloads folder could not be read.\n\n{e.Message}",
                "WelviLin " + _product.Name,
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }
        finally
        {
            IsBusy = false;
        }
    }

    public void CancelOperation() => _cancellation.Cancel();

    /// <summary>WhenAny completes with the scan, whatever its outcome, and never throws.</summary>
    public Task WaitForOperationAsync() => Task.WhenAny(_operation);

    public void Dispose()
    {
        // Cancelling first lets a still-running scan stop at its next token check before the
        // source is disposed.
        _cancellation.Cancel();
        _cancellation.Dispose();
    }

    /// <summary>
    /// Raises PropertyChanged on every set, even when the value is unchanged; the name comes from
    /// CallerMemberName.
    /// </summary>
    void Set<T>(ref T field, T value, [CallerMemberName] string name = "")
    {
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
