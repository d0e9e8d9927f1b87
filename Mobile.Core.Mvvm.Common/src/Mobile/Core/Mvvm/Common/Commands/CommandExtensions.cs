/*
 * Lets commands be run without a parameter by passing null to Execute or ExecuteAsync.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace Mobile.Core.Mvvm.Common.Commands;

public static class CommandExtensions
{
    public static void Execute(this ICommand command) => command.Execute(null);

    public static Task ExecuteAsync(this IAsyncRelayCommand command) => command.ExecuteAsync(null);
}
