/*
 * Contract for an app event logger that exposes a single Init call.
 */
namespace Mobile.Core.Utilities
{
    public interface IAppEventLogger
    {
        void Init();
    }
}
