/*
 * Starts a call or SMS to a number, each returning a bool.
 */
namespace Mobile.Core.Utilities;

public interface IUserContactUtils
{
    bool MakeCallTo(string mobileNumber);
    bool SendSmsTo(string mobileNumber);
}
