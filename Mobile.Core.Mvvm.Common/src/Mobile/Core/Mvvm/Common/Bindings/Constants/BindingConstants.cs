namespace Mobile.Core.Mvvm.Common.Bindings.Constants;

public static class BindingConstants
{
    public const char PathSeparator = '.';

    // Event name suffixes that tell a target property changed when its owner has no INotifyPropertyChanged (TextChanged, CheckedChange).
    public static readonly string[] TargetChangedEventSuffixes = ["Changed", "Change"];
}
