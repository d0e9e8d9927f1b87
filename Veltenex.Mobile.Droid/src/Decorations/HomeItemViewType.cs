namespace Veltenex.Mobile.Droid.Decorations;

/// <summary>
/// Row kinds of the home list; the values are HomeItemsAdapter's view types.
/// </summary>
public enum HomeItemViewType
{
    Pending = 0,
    Appointment = 1,
    Section = 2
}
