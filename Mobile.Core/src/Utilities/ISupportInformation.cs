/*
 * Exposes read-only device id and app version strings.
 */
namespace Mobile.Core.Utilities;

public interface ISupportInformation
{
    string DeviceId { get; }

    string VersionName { get; }

    string VersionCode { get; }

    string FullVersionName { get; }
}
