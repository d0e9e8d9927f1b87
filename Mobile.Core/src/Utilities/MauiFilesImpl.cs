/*
 * Gives file results a common shape: a name and a way to open a read stream. MAUI's FileBase is
 * wrapped by CoreFileBaseResult through an implicit conversion that turns null into null.
 * GetFileAsArrayAsync reads the whole stream into memory and disposes both streams when done.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace Mobile.Core.Utilities
{
    public abstract class CoreFileResult
    {
        public abstract Task<Stream> OpenReadAsync();
        public abstract string FileName { get; }

        public static implicit operator CoreFileResult(FileBase fileBase)
        {
            if(fileBase is not null) return new CoreFileBaseResult(fileBase);
            return null;
        }

        public async Task<byte[]> GetFileAsArrayAsync()
        {
            using Stream stream = await OpenReadAsync();
            using MemoryStream memoryStream = new MemoryStream();
            
            await stream.CopyToAsync(memoryStream);
            return memoryStream.ToArray();
        }
    }

    public class CoreFileBaseResult : CoreFileResult
    {
        private readonly FileBase FileBase;
        public CoreFileBaseResult(FileBase fileBase) => FileBase = fileBase;
        public override Task<Stream> OpenReadAsync() => FileBase.OpenReadAsync();
        public override string FileName => FileBase.FileName;
    }
}
