/*
 * Writes PDF content to a file path and opens it in an external viewer through a FileProvider
 * content URI. GeneratePdf writes the stream and sets the file, and Present starts a view intent
 * for that file.
 */
using System;
using System.IO;
using Android.Content;
using Android.Widget;
using AndroidX.Core.Content;
using Mobile.Core.Interfaces;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Utility.PDF
{
    public class PdfPresenter
    {
        private const string PdfType = "application/pdf";
        private static IPathUtility pathUtility = TinyIoCContainer.Current.Resolve<IPathUtility>();
        private readonly string path;
        private Java.IO.File pdf;

        public ICommonStrings CommonStrings = TinyIoCContainer.Current.Resolve<ICommonStrings>();

        /// <summary>
        /// With this constructor the file object stays null, so GeneratePdf must run before
        /// Present.
        /// </summary>
        public PdfPresenter(DocumentPaths directory, string fileName)
        {
            path = GetPath(directory, fileName);
        }

        public PdfPresenter(string pdfPath)
        {
            path = pdfPath;
            pdf = new Java.IO.File(path);
        }

        public void GeneratePdf(Stream fileContents)
        {
            // The stream is rewound so the whole content is written even if the caller has already
            // read or written it.
            fileContents.Seek(0, SeekOrigin.Begin);
            pathUtility.CreateFile(fileContents, path);

            pdf = new Java.IO.File(path);
        }

        public void Present(Context appContext, bool showToastError = false)
        {
            // The authority is the package name plus ".fileprovider", which has to match a
            // FileProvider declared by the app.
            var uri = FileProvider.GetUriForFile(appContext, appContext.PackageName + ".fileprovider", pdf);

            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, PdfType);
            // Read permission on the URI lets the viewer open the file. NewTask allows starting it
            // from a non-activity context.
            intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask | ActivityFlags.NewDocument);

            try
            {
                appContext.StartActivity(intent);
            }
            catch (Exception)
            {
                // Any failure to start the viewer is swallowed. A toast is shown only when the
                // caller asks for one.
                if (showToastError)
                {
                    Toast.MakeText(appContext, CommonStrings.PdfViewerNoAvailable, ToastLength.Short).Show();
                }
            }
        }

        private string GetPath(DocumentPaths directory, string fileName)
        {
            var fileFullPath = $"{pathUtility.GetPath(directory)}/{fileName}";

            // The suffix check ignores case, so "report" becomes "report.pdf" while "a.PDF" is
            // kept as it is.
            if (!fileName.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase))
                return $"{fileFullPath}.pdf";

            return fileFullPath;
        }
    }
}
