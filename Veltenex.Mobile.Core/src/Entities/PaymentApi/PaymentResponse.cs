// The hosted payment page's result, read from the query of its callback address, so every value is text.
namespace Veltenex.Mobile.Core.Entities.PaymentApi;

public class PaymentResponse
{
    public string TransactionStatus { get; set; }
    public string Amount { get; set; }
    public string CardType { get; set; }
    public string ApprovalNumber { get; set; }
    public string MaskedCardNumber { get; set; }
    public string CardExpiration { get; set; }
    public string PaymentAccountToken { get; set; }
    public string HostedTransactionId { get; set; }
    public string Message { get; set; }
    public string VelteNexTransactionId { get; set; }
    public string ProcessorTransactionId { get; set; }
}
