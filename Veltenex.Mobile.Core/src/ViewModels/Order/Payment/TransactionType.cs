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
        ScanCheck,
        RefundPayment,
        AdjustmentPayment,
        Charge,
        VoidedPayment,

        // The Android transaction rows name the card paid in the app and the scanned check so.
        AppPayment = Card,
        CheckPayment = ScanCheck
    }
}
