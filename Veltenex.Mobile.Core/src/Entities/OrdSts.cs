// Order or quote status. The flags hold "Y" when set, as the back office sends them. IsOrderQuoteCompletionStatus and IsOrderQuoteWithThiStatusAvailableOnMobile are null-safe extensions in VeltenexExtensions, since callers look statuses up with FirstOrDefault.
namespace Veltenex.Mobile.Core.Entities;

public class OrdSts : VeltenexBusinessEntityBase
{
    public string Status { get; set; }

    // Constants.OrderType: "SVC" for an order status, "QUO" for a quote status.
    public string Type { get; set; }

    // Orders and quotes in this status are shown on the device.
    public string Mobile { get; set; }

    public string Selectable { get; set; }

    public string Complete { get; set; }

    // Setting this status logs labor for the technician.
    public string Labor { get; set; }

    public string History { get; set; }

    // Shown when an order leaves the device after being set to this status.
    public string Msg { get; set; }

    public bool CanBeSelected()
    {
        return Selectable == "Y";
    }

    public bool IsLaborItemStatus()
    {
        return Labor == "Y";
    }

    public bool IsServiceHistoryFilterStatus()
    {
        return History == "Y";
    }

    // A status that takes the order or quote off the device closes its screen; the message names the order and gives the status's own text.
    public bool ShouldReloadOrderQuoteAfterUsingThisStatus(WorkOrder order, out string message)
    {
        message = $"{order.GetOrderNo()}: {Msg}".TrimEnd(' ', ':');
        return Mobile != "Y";
    }
}
