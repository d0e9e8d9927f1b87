// Home screen layout: separate pages for appointments and orders, or one combined list. Undefined until the preferences get their defaults.
namespace Veltenex.Mobile.Core.Managers.Preferences;

public enum HomeLayoutType
{
    Undefined,
    Separate,
    Combined,
    ListLayout
}
