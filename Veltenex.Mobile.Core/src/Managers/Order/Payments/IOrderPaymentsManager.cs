/*
 * Handles the payments on one order: calculation errors, the payment state for a given tax,
 * removing transactions, and recording check, scanned-check, cash, card and stored-card payments.
 * GetTaxAsync can return null, while GetOrderPaymentStateAsync needs a tax value.
 * MakeCreditCardPaymentAsync takes a PaymentResponse, which is the type ParseResponse builds from
 * event data. It also takes a PaymentCreditCardUserInput, the same type GetCardPaymentUrlAsync
 * takes.
 */
using Mobile.Core.CheckScanner.Common.FTNI;
using Veltenex.Mobile.Core.Entities.Inputs;
using Veltenex.Mobile.Core.Entities.PaymentApi;
using Veltenex.Mobile.Core.Managers.CheckScanner;

namespace Veltenex.Mobile.Core.Managers.Order.Payments;

public interface IOrderPaymentsManager
{
    OrderPaymentError CheckIfHasCalculationError(Guid orderId);
    Task<OrderPaymentStateEntity> GetOrderPaymentStateAsync(Guid orderId, decimal tax);
    Task RemoveTransactionAsync(Guid orderId, Guid transactionId);
    Task MakeCheckPaymentAsync(Guid orderId, decimal amount, string checkNumber, string memo);
    Task MakeScannedCheckPaymentAsync(Guid orderId, CheckProcessResponse checkProcessResponse, ICheckScannerContext scannerContext);
    Task MakeCashPaymentAsync(Guid orderId, decimal amount, string documentNumber, string memo);
    Task<string> GetCardPaymentUrlAsync(PaymentCreditCardUserInput urlRequest);
    Task MakeCreditCardPaymentAsync(PaymentResponse paymentResponse, PaymentCreditCardUserInput paymentCreditCardUserInput, Guid orderId);
    Task MakeStoredCreditCardPaymentAsync(Guid orderId, Guid storedCardId, decimal amount);
    PaymentResponse ParseResponse(string eventdata);
    Task<decimal?> GetTaxAsync(Guid orderId);
}
