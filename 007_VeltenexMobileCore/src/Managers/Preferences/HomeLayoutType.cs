namespace Veltenex.Mobile.Core.Managers.Preferences;

/// <summary>
/// Home screen layout: separate pages for appointments and orders, or one combined list.
/// Undefined until the preferences get their defaults.
/// </summary>
public enum HomeLayoutType
{
    Undefined,
    Separate,
    Combined,
    ListLayout
}
