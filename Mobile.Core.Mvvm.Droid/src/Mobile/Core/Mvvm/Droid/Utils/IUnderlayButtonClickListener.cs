/*
 * Receives a click on an underlay button at a given position.
 */
namespace Mobile.Core.Mvvm.Droid.Utils
{
    public interface IUnderlayButtonClickListener
    {
        void OnClick(int position);
    }
}
