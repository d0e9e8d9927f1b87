namespace Mobile.Core.SAL.Contracts
{
    public interface IServiceProxy
    {
    }
}
