/*
 * Opens a URL in whichever app handles a view intent for it, using the Context given at
 * construction.
 */
using Android.Content;
using Android.Net;
using Mobile.Core.Mvvm.Common.Services;

namespace Mobile.Core.Mvvm.Droid.Services
{
    public class WebBrowser : IWebBrowser
    {
        Context Context { get; set; }

        public WebBrowser(Context context)
        {
            Context = context;
        }

        public void OpenUrl(string url)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);
            // The new-task flag lets the start work when Context is not an Activity.
            intent.AddFlags(ActivityFlags.NewTask);

            // When no app can handle the URI, nothing is started and no error is raised.
            if (intent.ResolveActivity(Context.PackageManager) != null)
            {
                Context.StartActivity(intent);
            }
        }
    }
}
