// What the user typed for a card payment; sent as is to get the hosted payment page.
namespace Veltenex.Mobile.Core.Entities.Inputs;

public class PaymentCreditCardUserInput
{
    // The order id.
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
