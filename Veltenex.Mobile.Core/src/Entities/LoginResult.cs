// Success carries the login data; a failure carries its reason (an exception counts as a failed initial request).
namespace Veltenex.Mobile.Core.Entities;

public class LoginResult
{
    public LoginResult(LoginData data)
    {
        Data = data;
        Success = true;
    }

    public LoginResult(LoginFailureReason failureReason)
    {
        FailureReason = failureReason;
    }

    public LoginResult(Exception exception) : this(LoginFailureReason.InitialRequestFailure)
    {
    }

    public bool Success { get; }
    public LoginData Data { get; }
    public LoginFailureReason FailureReason { get; }
}
