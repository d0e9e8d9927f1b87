/*
 * Covers two file tasks on Android. It reads a video's duration through MediaMetadataRetriever,
 * and it hands a file to another app through a content URI from the app's FileProvider. The
 * preview finds a MIME type from the file extension and falls back to a toast when no app can open
 * the file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Media;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Interfaces;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Utility;

/// <summary>
/// Android implementation of ICoreFileInfoService.
/// </summary>
public class CoreFileInfoService : ICoreFileInfoService
{
    public long GetVideoFileLengthSeconds(string filePath)
    {
        var retriever = new MediaMetadataRetriever();
        try
        {
            retriever.SetDataSource(Platform.AppContext, Android.Net.Uri.FromFile(new Java.IO.File(filePath)));
            // The duration metadata is in milliseconds, and integer division truncates it: for
            // example, 90500 becomes 90.
            return long.Parse(retriever.ExtractMetadata(MetadataKey.Duration)) / 1000;
        }
        finally
        {
            // Released in finally so the retriever is freed even when parsing throws.
            retriever.Release();
        }
    }

    /// <summary>
    /// Opens the file in an app that views its type, through the app's file provider; when none
    /// can, a toast says so.
    /// </summary>
    public Task TryPreviewFile(string filePath)
    {
        var context = Platform.CurrentActivity ?? Platform.AppContext;
        var extension = Path.GetExtension(filePath).TrimStart('.').ToLowerInvariant();
        var uri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", new Java.IO.File(filePath));

        var intent = new Intent(Intent.ActionView);
        intent.SetDataAndType(uri, MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension) ?? "*/*");
        // The read grant lets the viewer open the content URI; NewTask is needed when the context
        // is the application context.
        intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);

        try
        {
            context.StartActivity(intent);
        }
        catch (ActivityNotFoundException)
        {
            Toast.MakeText(context, TinyIoCContainer.Current.Resolve<ICommonStrings>().NoActionfound, ToastLength.Short)?.Show();
        }

        return Task.CompletedTask;
    }
}
