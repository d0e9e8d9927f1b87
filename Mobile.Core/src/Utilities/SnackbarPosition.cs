/*
 * Chooses whether a snackbar appears at the bottom or the top.
 */
namespace Mobile.Core.Utilities;

public enum SnackbarPosition
{
    Bottom,
    Top
}
