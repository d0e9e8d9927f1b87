/*
 * Bus message that carries only its sender, published by AuthRestClient on OAuth failure.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ServerAccess
{
    public class ForceLogoutEvent : TinyMessageBase
    {
        public ForceLogoutEvent(object sender) : base(sender)
        {
        }
    }
}
