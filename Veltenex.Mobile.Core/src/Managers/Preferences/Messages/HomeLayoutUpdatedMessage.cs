/*
 * Bus message carrying the home screen layout that has just been chosen.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.Managers.Preferences.Messages;

public class HomeLayoutUpdatedMessage : TinyMessageBase
{
    public HomeLayoutType NewLayoutType { get; }
    
    public HomeLayoutUpdatedMessage(HomeLayoutType newLayoutType, object sender) : base(sender)
    {
        NewLayoutType = newLayoutType;
    }
}
