/*
 * Toast visual themes, including Success and Error styles alongside Light and Dark.
 */
namespace Mobile.Core.Utilities
{
    public enum CoreToastTheme
    {
        Light = 0,
        Dark = 1,
        Success = 2,
        InAppText = 3,
        Error = 4
    }
}
