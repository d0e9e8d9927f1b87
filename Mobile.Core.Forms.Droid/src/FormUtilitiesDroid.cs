/*
 * Maps a form status, given as an enum or as its name, to localized label text and to a badge
 * background colour from resources. Labels come from an IFormsStrings that is resolved from
 * TinyIoC once, when the class is first used, so it must be registered before then.
 */
using Android.Content;
using AndroidX.Core.Content;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using _Microsoft.Android.Resource.Designer;
using TinyIoC;
using Color = Android.Graphics.Color;

namespace Mobile.Core.Forms.Droid;

public static class FormUtilitiesDroid
{
    private static readonly IFormsStrings FormsStrings = TinyIoCContainer.Current.Resolve<IFormsStrings>();

    #region Status Badge
    /// <summary>
    /// Enum overload. Any value without a case, including an undefined number, reads as Draft.
    /// </summary>
    public static string ConvertStatusToString(Context context, FormStatus formStatus)
    {
        switch (formStatus)
        {
            case FormStatus.Draft:
                return FormsStrings.Draft;

            case FormStatus.InProgress:
                return FormsStrings.InProgress;

            case FormStatus.OutForSignature:
                return FormsStrings.OutForSignature;

            case FormStatus.Signed:
                return FormsStrings.Signed;

            case FormStatus.Complete:
                return FormsStrings.Complete;

            case FormStatus.Canceled:
                return FormsStrings.Canceled;

            default:
                return FormsStrings.Draft;
        }
    }

    /// <summary>
    /// Names are matched exactly and case-sensitively. This overload also knows Declined, and
    /// Canceled maps to FormsStrings.Cancelled. Anything else, including null, reads as Draft.
    /// </summary>
    public static string ConvertStatusToString(Context context, string formStatus)
    {
        switch (formStatus)
        {
            case "Draft":
                return FormsStrings.Draft;

            case "InProgress":
                return FormsStrings.InProgress;

            case "OutForSignature":
                return FormsStrings.OutForSignature;

            case "Signed":
                return FormsStrings.Signed;
            
            case "Complete":
                return FormsStrings.Complete;

            case "Canceled":
                return FormsStrings.Cancelled;
            
            case "Declined":
                return FormsStrings.Declined;

            default:
                return FormsStrings.Draft;
        }
    }

    /// <summary>
    /// Uses the same keys as the string label overload, so a badge's colour and text stay paired,
    /// and unknown names get the Draft colour. Each call looks the colour up in resources again.
    /// </summary>
    public static Color StatusBackgroundColor(Context context, string formStatus)
    {
        switch (formStatus)
        {
            case "Draft":
                return new Color(ContextCompat.GetColor(context, Resource.Color.draftLabelBkg));

            case "InProgress":
                return new Color(ContextCompat.GetColor(context, Resource.Color.inProgressLabelBkg));

            case "OutForSignature":
                return new Color(ContextCompat.GetColor(context, Resource.Color.outSignatureLabelBkg));

            case "Signed":
                return new Color(ContextCompat.GetColor(context, Resource.Color.signedLabelBkg));

            case "Complete":
                return new Color(ContextCompat.GetColor(context, Resource.Color.completeLabelBkg));

            case "Canceled":
                return new Color(ContextCompat.GetColor(context, Resource.Color.cancelledLabelBkg));

            case "Declined":
                return new Color(ContextCompat.GetColor(context, Resource.Color.declinedLabelBkg));

            default:
                return new Color(ContextCompat.GetColor(context, Resource.Color.draftLabelBkg));
        }
    }
    #endregion 
}
