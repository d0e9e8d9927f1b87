/*
 * Re-exports the toolkit's empty async command options under this namespace.
 */
using CommunityToolkit.Mvvm.Input;

namespace Mobile.Core.Mvvm.Common.Commands;

public static class AsyncCommandOptions
{
    public const AsyncRelayCommandOptions None = AsyncRelayCommandOptions.None;
}
