namespace Veltenex.Mobile.Core.Entities;

public enum FeatureAccessLevel
{
    NoAccess = 0,
    FullAccess = 1
}
