/*
 * Why a login failed: the first request, or downloading the lookups.
 */
namespace Veltenex.Mobile.Core.Entities;

public enum LoginFailureReason
{
    InitialRequestFailure,
    LookupDownloadError
}
