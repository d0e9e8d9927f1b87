/*
 * Read-only contract for user-facing strings shared across the app: address form labels and
 * validation messages, dialog buttons, error and offline messages, permission prompts, picker
 * titles, speech and signature prompts, and camera or microphone notices.
 */
namespace Mobile.Core.Interfaces
{
    public interface ICommonStrings
    {
        /// <summary>
        /// Street, SuiteOrAppt, City, StateOrProvidence and ZipCode label an address form; each of
        /// them except SuiteOrAppt has a matching Required message below.
        /// </summary>
        string Street { get; }

        string SuiteOrAppt { get; }

        string City { get; }

        string StateOrProvidence { get; }

        string ZipCode { get; }

        string StreetRequired { get; }

        string CityRequired { get; }

        string StateOrProvidenceRequired { get; }

        string ZipCodeRequired { get; }

        string CommonAttention { get; }

        string CommonOk { get; }

        string ValidationEmpty { get; }

        string ValidationError { get; }

        string BaseForceLogout { get; }

        string BaseOfflineError { get; }

        string PdfViewerNoAvailable { get; }

        string TapAndHold { get; }

        string RecognizerNotPresent { get; }

        string InvalidPhoneNumber { get; }

        string InvalidEmail { get; }

        string InvalidLocation { get; }

        string NoActionfound { get; }

        string GenericError { get; }

        string InvalidPDFPath { get; }

        string DeleteDatePicker { get; }

        /// <summary>
        /// The permission strings pair a title and a detail with the Cancel, EnterManually,
        /// CancelDetails, GrantPermissions and Settings choices.
        /// </summary>
        string CameraPermission { get; }

        string PermissionRequired { get; }

        string PermissionRequiredDetail { get; }

        string Cancel { get; }

        string EnterManually { get; }

        string CancelDetails { get; }

        string GrantPermissions { get; }

        string Settings { get; }

        string SelectDate { get; }

        string SelectTime { get; }

        string YouNeedToBeOnline { get; }

        string Done { get; }

        string Search { get; }

        string AllowAccessSpeechRecognition { get; }

        string SpeechRecognitionAvailableLatestIOS { get; }

        string StartSpeaking { get; }

        string Clear { get; }

        string SignAboveTheLine { get; }


        /// <summary>
        /// The camera and microphone messages cover a failed capture, an unavailable camera and the
        /// need to enable each permission.
        /// </summary>
        string CantTakePhoto { get; }

        string CameraNotAvailable { get; }

        string CameraPermissionNeeded { get; }

        string MicrophonePermissionNeeded { get; }

        string PleaseEnableCamera { get; }

        string PleaseEnableMicrophone { get; }

        string Loading { get; }
        string Error { get; }
        string MapsNotSupportedInDevice { get; }
        /// <summary>
        /// This is separate from InvalidEmail, so callers choose which email message to show.
        /// </summary>
        string NotAValidEmailAddress { get; }
        string Manual { get; }
    }
}
