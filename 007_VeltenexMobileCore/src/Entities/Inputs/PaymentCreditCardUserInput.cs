namespace Veltenex.Mobile.Core.Entities.Inputs;

/// <summary>
/// What the user typed for a card payment; sent as is to get the hosted payment page.
/// </summary>
public class PaymentCreditCardUserInput
{
    /// <summary>
    /// The order id.
    /// </summary>
    public Guid Id { get; set; }

    public decimal Amount { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string PostalCode { get; set; }
    public bool SaveCard { get; set; }
    public bool PreferredCard { get; set; }
}
