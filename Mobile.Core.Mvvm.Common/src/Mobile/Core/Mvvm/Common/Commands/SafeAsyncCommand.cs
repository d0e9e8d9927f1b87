/*
 * Wraps a toolkit AsyncRelayCommand around a delegate that catches every exception and hands it to
 * the ILogger resolved from the TinyIoC container at the moment of failure. Every other member
 * forwards to the wrapped command.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Mobile.Core.Mvvm.Common.Commands;

// An async command whose exceptions are logged instead of escaping; it cannot run twice at once.
public class SafeAsyncCommand : IAsyncRelayCommand
{
    private readonly AsyncRelayCommand command;

    public SafeAsyncCommand(Func<Task> execute) : this(execute, () => true)
    {
    }

    public SafeAsyncCommand(Func<Task> execute, Func<bool> canExecute)
    {
        command = new AsyncRelayCommand(async () =>
        {
            try
            {
                // Because the catch swallows the error, ExecutionTask and ExecuteAsync complete
                // normally even when execute throws.
                await execute();
            }
            catch (Exception ex)
            {
                TinyIoCContainer.Current.Resolve<ILogger>().Error(ex);
            }
        }, canExecute);
        // Events are raised again with this wrapper as sender, so listeners never see the inner
        // command.
        command.PropertyChanged += (_, e) => PropertyChanged?.Invoke(this, e);
        command.CanExecuteChanged += (_, e) => CanExecuteChanged?.Invoke(this, e);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public event EventHandler CanExecuteChanged;

    public Task ExecutionTask => command.ExecutionTask;

    public bool CanBeCanceled => command.CanBeCanceled;

    public bool IsCancellationRequested => command.IsCancellationRequested;

    public bool IsRunning => command.IsRunning;

    public bool CanExecute(object parameter) => command.CanExecute(parameter);

    public void Execute(object parameter) => command.Execute(parameter);

    public Task ExecuteAsync(object parameter) => command.ExecuteAsync(parameter);

    /// <summary>
    /// The delegate takes no cancellation token, so cancelling cannot stop a run already under way.
    /// </summary>
    public void Cancel() => command.Cancel();

    public void NotifyCanExecuteChanged() => command.NotifyCanExecuteChanged();
}
