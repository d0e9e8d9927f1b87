/*
 * Turns an Android Uri into a local file path. Content URIs are copied byte for byte into the
 * MyDocuments folder under their provider display name, and the copy's path is returned. File URIs
 * yield their own path, and any other scheme gives null. The three authority checks compare
 * against Android document provider authorities, ignoring case.
 */
using System;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Text;
using Mobile.Core.Utilities;
using TinyIoC;
using Uri = Android.Net.Uri;

namespace Mobile.Core.Common.Droid
{
    public static class AndroidUriUtil
    {
        public static bool IsDownloadsDocument(Uri uri)
        {
	        return "com.android.providers.downloads.documents".Equals(uri.Authority, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsMediaUri(Uri uri)
        {
	        return "com.android.providers.media.documents".Equals(uri.Authority, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsExternalStorageDocument(Uri uri)
        {
	        return "com.android.externalstorage.documents".Equals(uri.Authority, StringComparison.InvariantCultureIgnoreCase);
        }
        
        public static string GetPath(Uri uri, Context context)
        {
	        if ("content".Equals(uri.Scheme, StringComparison.InvariantCultureIgnoreCase))
	        {
		        // Path.GetFileName keeps only the last segment of the display name, so a/b.pdf
		        // becomes b.pdf.
		        var name = Path.GetFileName(GetFileName(uri, context));
		        var path = PathUtility.GetAbsolutePath(DocumentPaths.MyDocuments, name);

		        SaveFileFromUri(context, uri, path);
		        
		        return path;
	        }
	        else if ("file".Equals(uri.Scheme, StringComparison.InvariantCultureIgnoreCase))
	        {
		        return uri.Path;
	        }

	        return null;
        }
        
        public static string GetFileName(Uri uri, Context context)
        {
	        using (var cursor = context.ContentResolver
		        .Query(uri, null, null, null, null))
	        {
		        // Reads the DisplayName column of the first row; null is returned when the
		        // provider gives no cursor or no rows.
		        if (cursor != null && cursor.MoveToFirst())
		        {
			        return cursor.GetString(cursor.GetColumnIndex(IOpenableColumns.DisplayName));
		        }
	        }

	        return null;
        }

        private static void SaveFileFromUri(Context context, Uri uri, string destinationPath) 
        {
	        // The whole stream is read into memory before it is written, so a large file is held
	        // in full as a byte array.
	        byte[] buffer = null;
			
	        using (var stream = context.ContentResolver.OpenInputStream(uri))
	        {
		        using (var ms = new MemoryStream())
		        {
			        stream.CopyTo(ms);
			        buffer = ms.ToArray();
		        }
	        }
			
	        PathUtility.CreateFile(buffer, destinationPath);
        }
        
        /// <summary>
        /// Resolved during type initialization, so IPathUtility must be registered in TinyIoC
        /// before any method here is used.
        /// </summary>
        public static IPathUtility PathUtility = TinyIoCContainer.Current.Resolve<IPathUtility>();
    }
}
