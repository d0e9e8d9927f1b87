/*
 * Carries the amount, as a double, to a check-scanning subpage.
 */
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;

public class CheckScannerParam
{
    public double Amount { get; set; }
}
