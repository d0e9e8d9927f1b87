using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.Managers.WorkOrder;

/// <summary>
/// Published after the lookups changed; order lists reload.
/// </summary>
public class AllOrdersUpdatedMessage : TinyMessageBase
{
    public AllOrdersUpdatedMessage(object sender) : base(sender)
    {
    }
}
