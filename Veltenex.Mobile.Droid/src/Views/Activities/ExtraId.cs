namespace Veltenex.Mobile.Droid.Views.Activities;

/// <summary>
/// Keys of the intent extras the app's activities read.
/// </summary>
public static class ExtraId
{
    public const string BalanceDueKey = "BalanceDue";
}
