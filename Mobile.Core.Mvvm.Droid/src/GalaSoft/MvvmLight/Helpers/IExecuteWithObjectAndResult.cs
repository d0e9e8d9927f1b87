/*
 * Declares an action that takes an object and returns an object.
 */
namespace GalaSoft.MvvmLight.Helpers
{
    public interface IExecuteWithObjectAndResult
    {
        object ExecuteWithObject(object parameter);
    }
}
