/*
 * Empty non-generic DialogFragment base with no members of its own.
 */
using AndroidX.Fragment.App;

namespace Mobile.Core.Mvvm.Droid.Views.Fragments
{
    public abstract class BaseDialogFragment : DialogFragment
    {
    }
}
