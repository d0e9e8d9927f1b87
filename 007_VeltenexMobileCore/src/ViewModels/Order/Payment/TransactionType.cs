namespace Veltenex.Mobile.Core.ViewModels.Order.Payment
{
    public enum TransactionType
    {
        /// <summary>
        /// None is zero, so an unset transaction type reads as None.
        /// </summary>
        None,
        Cash,
        Check,
        Card,
        Eft,
        ScanCheck
    }
}
