/*
 * Contract for objects that convert to and restore from a string.
 */
namespace Mobile.Core.DL
{
    public interface ISecureData
    {
        string ToSecData();

        void FromSecData(string dataString);
    }
}
