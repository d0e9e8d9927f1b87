/*
 * Process returns a ProcessMsgResult; ResetCbmId resets the message id the processor holds.
 */
namespace Veltenex.Mobile.Core.Managers.ClientBoundMsg;

public interface IClientBoundMessageProcessor
{
    void ResetCbmId();
    Task<ProcessMsgResult> Process();
}
