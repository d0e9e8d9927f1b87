/*
 * Abstract base for service proxies; its protected constructor does nothing.
 */
namespace Mobile.Core.SAL.Contracts
{
    public abstract class BaseServiceProxy : IServiceProxy
    {
        protected BaseServiceProxy()
        {
        }
    }
}
