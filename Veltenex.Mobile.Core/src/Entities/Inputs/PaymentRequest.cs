// A payment recorded on an order (cash, check, scanned check or card); the stored-card call returns one too.
using Mobile.Core.CheckScanner.Common.FTNI;
using Veltenex.Mobile.Core.Entities.PaymentApi;

namespace Veltenex.Mobile.Core.Entities.Inputs;

/// <summary>
/// Card fields such as ApprovalNumber, MaskedCardNumber, CardExpiration and PaymentAccountToken
/// share names with PaymentResponse, whose whole object CCPaymentResponse can also hold.
/// </summary>
public class PaymentRequest
{
    public string Id { get; set; }
    /// <summary>
    /// A decimal here, while PaymentResponse.Amount is text read from the callback query.
    /// </summary>
    public decimal Amount { get; set; }
    public string ChkCcNo { get; set; }
    public string Reference { get; set; }
    public string ReferenceMemo { get; set; }
    public DateTime DateAdd { get; set; }
    public string AddedBy { get; set; }
    public string PayType { get; set; }
    /// <summary>
    /// Text, not a bool, unlike SaveCard and PreferredCard below.
    /// </summary>
    public string IsCC { get; set; }
    public string CardType { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string Country { get; set; }
    public string Email { get; set; }
    public string ApprovalNumber { get; set; }
    public string MaskedCardNumber { get; set; }
    public string CardExpiration { get; set; }
    public string TransactionStatus { get; set; }
    public string PaymentAccountToken { get; set; }
    /// <summary>
    /// Both flags default to false when a request is built without setting them.
    /// </summary>
    public bool SaveCard { get; set; }
    public bool PreferredCard { get; set; }
    public string ReturnMessage { get; set; }
    public string TransactionId { get; set; }
    public string ProcessorTransactionId { get; set; }
    public PaymentResponse CCPaymentResponse { get; set; }
    public IQAResponse IQAResponse { get; set; }
    public CheckSubmitResponse CheckSubmitResponse { get; set; }
}
