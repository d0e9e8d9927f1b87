using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.Managers.WorkOrder;

/// <summary>
/// Published after the status lookups changed; status lists reload.
/// </summary>
public class StatusesUpdatedMessage : TinyMessageBase
{
    public StatusesUpdatedMessage(object sender) : base(sender)
    {
    }
}
