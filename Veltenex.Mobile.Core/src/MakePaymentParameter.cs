/*
 * Carries an order's Guid and its outstanding balance, as a decimal, into the make-payment view
 * model's setup.
 */
using System;
namespace Veltenex.Mobile.Core
{
    /// <summary>
    /// Parameters used to initialize the make payment ViewModel.
    /// </summary>
    public class MakePaymentParameter
    {
        public decimal BalanceDue { get; set; }
        public Guid OrderId { get; set; }
    }
}
