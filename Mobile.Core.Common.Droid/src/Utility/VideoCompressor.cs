/*
 * Compresses a video file into MP4 bytes with the Transcoder library and reports progress. The
 * constructor fills the injected properties through TinyIoC. CompressVideoAsync reads the file's
 * metadata and creates a private export session that writes to a random temporary .mp4 path. It
 * forwards the session's progress through ProgressUpdated and awaits the transcoding. It then
 * reads the output, unsubscribes, deletes the temporary file and returns the bytes. The session
 * picks a bitrate from the metadata and a size limit, and turns listener callbacks into completion
 * or an exception.
 */
using System;
using System.IO;
using Android.Content;
using Android.Media;
using Android.Net;
using Java.Interop;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Utilities;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Core.Text;
using Com.Otaliastudios.Transcoder;
using Com.Otaliastudios.Transcoder.Source;
using Com.Otaliastudios.Transcoder.Strategy;
using TinyIoC;


namespace Mobile.Core.Common.Droid.Utility;

public class VideoCompressor : IVideoCompressor
{
    [Inject]
    public IPathUtility PathUtility { get; set; }

    [Inject]
    public IVideoUtility VideoUtility { get; set; }

    [Inject]
    public IVideoCompressorConstants VideoCompressorConstants { get; set; }

    public event EventHandler<double>? ProgressUpdated;

    public VideoCompressor() => TinyIoC.TinyIoCContainer.Current.BuildUp(this);

    public async Task<byte[]> CompressVideoAsync(string inputPath)
    {
        var videoMetaData = VideoUtility.GetVideoMetaData(inputPath);

        var export = new AVAssetExportSession(inputPath, videoMetaData);

        export.ProgressUpdated += OnProgressUpdated;

        // The file name is a random name without its extension plus ".mp4", placed in the system
        // temp directory.
        var outputPath = Path.Combine(Path.GetTempPath(),
            $"{Path.GetRandomFileName().Split('.')[0]}.mp4");

        export.OutputPath = outputPath;

        await export.ExportTaskAsync(VideoCompressorConstants.MinTargetSizeToCompressInMB);

        var result = await File.ReadAllBytesAsync(outputPath);

        export.ProgressUpdated -= OnProgressUpdated;
        PathUtility.DeleteFile(outputPath);

        return result;
    }

    public void OnProgressUpdated(object sender, double progress)
    {
        ProgressUpdated?.Invoke(this, progress);
    }

    private class AVAssetExportSession : Java.Lang.Object, ITranscoderListener
    {
        private readonly string _assetPath;

        private readonly VideoMetaData _videoMetaData;

        /// <summary>
        /// Works as a completion signal: the single slot is taken before transcoding starts and
        /// given back by a listener callback.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;

        /// <summary>
        /// Set by the failure or cancel callback before the release, and checked after the second
        /// wait.
        /// </summary>
        private Exception? _error;

        public string OutputPath { get; set; }

        public event EventHandler<double>? ProgressUpdated;

        public AVAssetExportSession(string assetPath, VideoMetaData videoMetaData)
        {
            _assetPath = assetPath;
            _semaphore = new SemaphoreSlim(1);
            _videoMetaData = videoMetaData;
        }

        public async Task ExportTaskAsync(double sizeLimitInMegabytes)
        {
            // Takes the only slot, so the wait after starting the transcoder blocks until a
            // callback releases it.
            await _semaphore.WaitAsync();

            try
            {
                int bitrate;

                var originalVideoMegabytes = _videoMetaData.SizeInMegabytes;
                var originalBitrate = _videoMetaData.Bitrate;

                // The frame rate is capped at 30 frames per second.
                var framerate = Math.Min(_videoMetaData.Framerate, 30);

                var width = _videoMetaData.Width;
                var height = _videoMetaData.Height;

                // For example, a 100 MB file at bitrate 10,000,000 with a 50 MB limit gets
                // 10,000,000 × 50 / 100 × 0.9 = 4,500,000.
                if (_videoMetaData.SizeInMegabytes >= sizeLimitInMegabytes)
                {
                    // set max bitrate 10% less than required for the max size
                    bitrate = (int)(originalBitrate * sizeLimitInMegabytes / originalVideoMegabytes *
                                    0.9);
                }
                else
                {
                    // Smaller files get pixels per second times 0.07; 1920 × 1080 at 30 fps gives
                    // 4,354,560.
                    bitrate = (int)(width * height * framerate * 0.07);
                }

                var videoStrategy = new DefaultVideoStrategy.Builder().BitRate(bitrate).FrameRate(framerate).Build();

                var videoUri = Android.Net.Uri.FromFile(new Java.IO.File(_assetPath));

                // The session registers itself as the listener so that its callbacks end the wait;
                // the data source uses the current activity as context.
                Transcoder
                    .Into(OutputPath)
                    .AddDataSource(Platform.CurrentActivity, videoUri)
                    .SetVideoTrackStrategy(videoStrategy)
                    .SetListener(this)
                    .Transcode();
            }
            catch (Exception ex)
            {
                throw new CompressionErrorException($"Failed to compress video: {ex.Message}", ex,
                    CompressionErrorType.UnknownError);
            }

            // Blocks until OnTranscodeCompleted, OnTranscodeFailed or OnTranscodeCanceled releases
            // the slot.
            await _semaphore.WaitAsync();

            if (_error != null)
            {
                // Both failure and cancellation surface here as CompressionErrorException with
                // UnknownError, with the callback's exception kept as the inner exception.
                throw new CompressionErrorException($"Failed to compress video: {_error.Message}", _error,
                    CompressionErrorType.UnknownError);
            }
        }

        public void OnTranscodeCanceled()
        {
            _error = new OperationCanceledException("Transcoding was canceled.");
            _semaphore.Release();
        }

        public void OnTranscodeCompleted(int successCode)
        {
            _semaphore.Release();
        }

        public void OnTranscodeFailed(Java.Lang.Throwable exception)
        {
            _error = exception;
            _semaphore.Release();
        }

        public void OnTranscodeProgress(double progress)
        {
            // The compressor's OnProgressUpdated receives this and raises it again with the
            // compressor as the sender.
            ProgressUpdated?.Invoke(this, progress);
        }
    }
}
