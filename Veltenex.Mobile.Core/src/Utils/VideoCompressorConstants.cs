/*
 * Supplies fixed megabyte limits: 100 for raw files and 30 as the minimum compression target.
 */
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.Utils;

public class VideoCompressorConstants : IVideoCompressorConstants
{
    public int MaxSizeForRawFileInMB => 100;
    public int MinTargetSizeToCompressInMB => 30;
}
