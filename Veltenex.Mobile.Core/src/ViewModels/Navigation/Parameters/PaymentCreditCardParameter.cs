/*
 * Carries an order id, the credit-card user input and a payment URL as a navigation parameter. The
 * parameterless constructor is marked for Newtonsoft.Json, so deserialization rebuilds the object
 * through its public setters. Create fills all three properties.
 */
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities.Inputs;
using System;

namespace Veltenex.Mobile.Core.ViewModels.Navigation.Parameters
{
    public class PaymentCreditCardParameter
    {
        [JsonConstructor]
        public PaymentCreditCardParameter() { }
        public static PaymentCreditCardParameter Create(Guid orderId, PaymentCreditCardUserInput input, string paymentUrl)
        {
            return new PaymentCreditCardParameter { OrderId = orderId, PaymentCreditCardInput = input, PaymentUrl = paymentUrl};
        }

        public Guid OrderId { get; set; }

        public PaymentCreditCardUserInput PaymentCreditCardInput { get; set; }

        public string PaymentUrl { get; set; }
    }
}
