/*
 * Plain holder for video dimensions, frame rate, bitrate, duration and file size; the
 * constructor's size argument sets SizeInBytes.
 */
using System;

namespace Mobile.Core.Utilities
{
    public class VideoMetaData
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Framerate { get; set; } //fps
        public int Bitrate { get; set; } //kbps
        public TimeSpan Duration { get; set; }
        public long SizeInBytes { get; set; }

        public double SizeInMegabytes
        {
            get
            {
                // Decimal megabytes of 10^6 bytes each: 2,500,000 bytes gives 2.5.
                return (SizeInBytes / 1e6);
            }			
        }

        public VideoMetaData()
        {			
        }

        public VideoMetaData(int width, int height, int framerate, int bitrate, TimeSpan duration, long size)
        {
            this.Width = width;
            this.Height = height;
            this.Framerate = framerate;
            this.Bitrate = bitrate;
            this.Duration = duration;
            this.SizeInBytes = size;
        }
    }
}
