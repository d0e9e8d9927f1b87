/*
 * Holds a payment URL and its callback URL.
 */
namespace Veltenex.Mobile.Core.Entities.Response.Payment;

public class PaymentUrlResponse
{
    public string CallBackURL { get; set; }
    public string PaymentURL { get; set; }
}
