/*
 * Bus message saying the current working date changed, with a flag telling whether the change was
 * manual.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.Managers.Preferences.Messages;

public class CurrentDateUpdatedMessage : TinyMessageBase
{
    public bool IsManualUpdate { get; }
    
    public CurrentDateUpdatedMessage(bool isManualUpdate, object sender) : base(sender)
    {
        IsManualUpdate = isManualUpdate;
    }
}
