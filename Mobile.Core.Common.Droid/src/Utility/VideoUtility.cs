/*
 * Reads a video file's size, dimensions, bitrate, duration and frame rate into a VideoMetaData.
 * The constructor fills PathUtility through TinyIoC. GetVideoMetaData takes the size from
 * PathUtility and the other values from a MediaMetadataRetriever opened on the file, then releases
 * the retriever after the last read.
 */
using System;
using Android.Media;
using Android.Net;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Utilities;
using Java.Interop;
using Java.IO;
using File = Java.IO.File;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Utility;

public class VideoUtility : IVideoUtility
{
    [Inject]
    public IPathUtility PathUtility { get; set; }

    public VideoUtility() => TinyIoC.TinyIoCContainer.Current.BuildUp(this);

    public VideoMetaData GetVideoMetaData(string filePath)
    {
        var videoMetaData = new VideoMetaData()
        {
            SizeInBytes = PathUtility.FileLength(filePath),
        };

        var videoRetriever = new MediaMetadataRetriever();

        File inputVideo = new(filePath);

        videoRetriever.SetDataSource(Platform.AppContext, Android.Net.Uri.FromFile(inputVideo));

        var width = videoRetriever.ExtractMetadata(MetadataKey.VideoWidth) !;
        videoMetaData.Width = int.Parse(width);

        var height = videoRetriever.ExtractMetadata(MetadataKey.VideoHeight) !;
        videoMetaData.Height = int.Parse(height);

        var bitrate = videoRetriever.ExtractMetadata(MetadataKey.Bitrate) !;
        videoMetaData.Bitrate = int.Parse(bitrate);

        var duration = videoRetriever.ExtractMetadata(MetadataKey.Duration) !;
        // Duration metadata is in milliseconds.
        videoMetaData.Duration = TimeSpan.FromMilliseconds(long.Parse(duration));

        var framerate = videoRetriever.ExtractMetadata(MetadataKey.VideoFrameCount) !;
        // The frame rate is the frame count divided by the duration in seconds, truncated; 900
        // frames over 30,000 ms gives 30.
        videoMetaData.Framerate = (int)(int.Parse(framerate) / videoMetaData.Duration.TotalSeconds);

        videoRetriever.Release();

        return videoMetaData;
    }
}
