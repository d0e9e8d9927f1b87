/*
 * Turns contact and place data into Android intents for the dialer, SMS, email, maps and a PDF
 * viewer. Invalid input shows a toast chosen by a Flag instead of starting anything. Every intent
 * is started through StartNewAction, which catches start failures and can report them with a
 * toast. Toast texts and file checks come from services resolved once from the TinyIoC container.
 */
using System.Globalization;
using Android.Content;
using Android.Net;
using Android.Widget;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Common.Droid.Utility.PDF;
using Mobile.Core.Interfaces;
using Mobile.Core.Utilities;
using TinyIoC;
using Uri = Android.Net.Uri;

namespace Mobile.Core.Common.Droid.Utility.Actions;

public static class IntentActionsUtility
{
    #region ENUM

    /// <summary>
    /// Selects which CommonStrings message ShowToast displays.
    /// </summary>
    private enum Flag
    {
        Mail,
        Call,
        Sms,
        Navigation,
        Pdf,
        NoAction,
        GenericError
    }

    #endregion

    /// <summary>
    /// Both services are resolved during type initialization, so they must be registered in the
    /// container before this class is first touched.
    /// </summary>
    public static ICommonStrings CommonStrings = TinyIoCContainer.Current.Resolve<ICommonStrings>();
    private static IPathUtility pathUtility { get; } = TinyIoCContainer.Current.Resolve<IPathUtility>();

    /// <summary>
    /// The catch only sees failures while building the intent, because StartNewAction handles
    /// errors from starting the activity itself.
    /// </summary>
    public static void CallCustomer(string phoneNumber, Context context)
    {
        try
        {
            var uri = Uri.Parse("tel:" + phoneNumber);
            var intent = new Intent(Intent.ActionDial, uri);
            intent.SetFlags(ActivityFlags.NewTask);
            StartNewAction(intent, context, true);
        }
        catch
        {
            ShowToast(Flag.Call, context);
        }
    }

    public static void SendSms(string phoneNumber, Context context)
    {
        try
        {
            var uri = Uri.Parse("smsto:" + phoneNumber);
            var intent = new Intent(Intent.ActionSendto, uri);
            intent.SetFlags(ActivityFlags.NewTask);
            StartNewAction(intent, context, true);
        }
        catch
        {
            ShowToast(Flag.Sms, context);
        }
    }

    /// <summary>
    /// The text is sent as the single recipient address in ExtraEmail, not as the body. A null or
    /// empty value shows the invalid-email toast.
    /// </summary>
    public static void SendEmail(string message, Context context)
    {
        if (message.IsEmpty())
        {
            ShowToast(Flag.Mail, context);
            return;
        }

        var intent = new Intent(Intent.ActionSend);
        intent.PutExtra(Intent.ExtraEmail, new[] { message });
        // The message/rfc822 type limits the handlers offered to email apps.
        intent.SetType("message/rfc822");
        intent.SetFlags(ActivityFlags.NewTask);
        StartNewAction(intent, context, true);
    }

    public static void OpenOnGoogleMaps(string street, string city, string state, string zip, string country,
        Context context)
    {
        // Example: only city "C" given turns ",C,,," into ",C". Trailing commas are stripped,
        // leading ones kept. All parts blank yield an empty string and the navigation toast.
        var formattedAddress = FormatAddress(street, city, state, zip, country);
        if (formattedAddress.IsEmpty())
        {
            ShowToast(Flag.Navigation, context);
            return;
        }

        var parsedAddress = Uri.Parse(formattedAddress);
        OpenMaps(Uri.Parse($"geo:0,0?q={parsedAddress}"), context, true);
    }

    public static void OpenOnGoogleMaps(string lat, string lng, Context context)
    {
        if (string.IsNullOrEmpty(lat) || string.IsNullOrEmpty(lng))
        {
            ShowToast(Flag.Navigation, context);
            return;
        }

        var nfi = new NumberFormatInfo { NumberDecimalSeparator = "." };
        // Latitude and longitude are inserted exactly as given, joined by a comma, into a
        // navigation URI.
        OpenMaps(Uri.Parse("google.navigation:q=" + lat + "," + lng), context, true);
    }

    public static void OpenOnGoogleMaps(string address, Context context)
    {
        if (string.IsNullOrEmpty(address))
        {
            ShowToast(Flag.Navigation, context);
            return;
        }

        OpenMaps(Uri.Parse($"geo:0,0?q={Uri.Parse(address)}"), context, true);
    }

    /// <summary>
    /// Public entry point for any maps URI. It returns whether an activity was started.
    /// </summary>
    public static bool OpenMaps(Uri uri, Context context, bool showToast = true)
    {
        var intent = new Intent(Intent.ActionView, uri);
        intent.SetFlags(ActivityFlags.NewTask);
        return StartNewAction(intent, context, showToast);
    }

    #region PRIVATE METHODS

    private static string FormatAddress(string street, string city, string state, string zip, string country)
    {
        if (string.IsNullOrWhiteSpace(street))
            street = string.Empty;

        if (string.IsNullOrWhiteSpace(city))
            city = string.Empty;

        if (string.IsNullOrWhiteSpace(state))
            state = string.Empty;

        if (string.IsNullOrWhiteSpace(zip))
            zip = string.Empty;

        if (string.IsNullOrWhiteSpace(country))
            country = string.Empty;

        return $"{street},{city},{state},{zip},{country}".Trim().TrimEnd(',');
    }

    #endregion

    /// <summary>
    /// An existing file is presented directly; a missing one shows the PDF toast.
    /// </summary>
    public static void OpenPDFPresenter(string path, Context context)
    {
        if (pathUtility.FileExists(path))
        {
            var pdfPresenter = new PdfPresenter(path);
            pdfPresenter.Present(context, true);
            return;
        }

        ShowToast(Flag.Pdf, context);
    }

    public static void OpenPDFPresenter(DocumentPaths path, string fileName, Stream fileContent,
        Context context)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            ShowToast(Flag.Pdf, context);
            return;
        }
        // The stream is written through GeneratePdf before Present is called, so the presenter has
        // content to show.
        var pdfPresenter = new PdfPresenter(path, fileName);
        pdfPresenter.GeneratePdf(fileContent);
        pdfPresenter.Present(context, false);
    }

    #region Private Methods

    /// <summary>
    /// ActivityNotFoundException must be caught before Exception, or the no-app toast would never
    /// show. Any failure returns false, and showToast false keeps the failure silent.
    /// </summary>
    private static bool StartNewAction(Intent intent, Context context, bool showToast = true)
    {
        try
        {
            context.StartActivity(intent);
            return true;
        }
        catch (ActivityNotFoundException)
        {
            if (showToast)
                ShowToast(Flag.NoAction, context);
        }
        catch (Exception)
        {
            if (showToast)
                ShowToast(Flag.GenericError, context);
        }

        return false;
    }

    /// <summary>
    /// Only Flag values produce a toast; any other Enum value falls through and shows nothing.
    /// </summary>
    private static void ShowToast(Enum flag, Context context)
    {
        switch (flag)
        {
            case Flag.Mail:
                Toast.MakeText(context, CommonStrings.InvalidEmail, ToastLength.Short)?.Show();
                break;
            case Flag.Call:
                Toast.MakeText(context, CommonStrings.InvalidPhoneNumber, ToastLength.Short)?.Show();
                break;
            case Flag.Navigation:
                Toast.MakeText(context, CommonStrings.InvalidLocation, ToastLength.Short)?.Show();
                break;
            case Flag.Pdf:
                Toast.MakeText(context, CommonStrings.InvalidPDFPath, ToastLength.Short)?.Show();
                break;
            case Flag.NoAction:
                Toast.MakeText(context, CommonStrings.NoActionfound, ToastLength.Short)?.Show();
                break;
            case Flag.GenericError:
                Toast.MakeText(context, CommonStrings.GenericError, ToastLength.Short)?.Show();
                break;
        }
    }

    #endregion
}
