using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;

namespace Mobile.Core.Mvvm.Droid.Extensions
{
    public static class FragmentExtensions
    {
        /// <summary>
        /// Does nothing unless the fragment's activity is an AppCompatActivity. The toolbar
        /// replaces the activity's support action bar.
        /// </summary>
        public static void SetToolbar(this Fragment fragment,
            Toolbar toolbar,
            bool showBackButton = false,
            bool showTitle = true, int backButtonResId = -1)
        {
            if (fragment.Activity is AppCompatActivity appCompatActivity)
            {
                // set toolbar with default settings
                appCompatActivity.SetSupportActionBar(toolbar);

                // can hide or show title
                appCompatActivity.SupportActionBar.SetDisplayShowTitleEnabled(showTitle);

                // can show or hide back button
                appCompatActivity.SupportActionBar.SetDisplayHomeAsUpEnabled(showBackButton);

                // set custom back button image
                if (showBackButton && backButtonResId > -1)
                {
                    appCompatActivity.SupportActionBar.SetHomeAsUpIndicator(backButtonResId);
                }

                // enable toolbar
                appCompatActivity.SupportActionBar.Show();
            }
        }
    }
}
