/*
 * Compresses a video file into bytes and raises ProgressUpdated with double values; the megabyte
 * limits come from a separate constants interface.
 */
using System;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities;

public interface IVideoCompressorConstants
{
    int MaxSizeForRawFileInMB { get; }
    int MinTargetSizeToCompressInMB { get; }
}

public interface IVideoCompressor
{
    event EventHandler<double> ProgressUpdated;

    Task<byte[]> CompressVideoAsync(string inputPath);
}
