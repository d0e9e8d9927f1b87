/*
 * Supplies the fixed English text that the shared Mobile.Core layers read through ICommonStrings.
 * It covers address labels with their required messages, validation and error messages, permission
 * prompts, camera, microphone, speech and map messages, and button captions. Every member is an
 * expression-bodied property that returns a literal, so nothing depends on device language or
 * state, and changing a wording means editing that literal. Because the class implements
 * ICommonStrings, any property added to that interface needs a matching one here.
 */
using Mobile.Core.Interfaces;

namespace Veltenex.Mobile.Core.Services;

/// <summary>
/// The shared layers' display strings, in English.
/// </summary>
public class CoreCommonStrings : ICommonStrings
{
    /// <summary>
    /// Each of the five address labels from Street to ZipCode has a matching Required message,
    /// except SuiteOrAppt, which has none.
    /// </summary>
    public string Street => "Street";
    public string SuiteOrAppt => "Suite or apt.";
    public string City => "City";
    public string StateOrProvidence => "State or province";
    public string ZipCode => "Zip code";
    public string StreetRequired => "Street is required";
    public string CityRequired => "City is required";
    public string StateOrProvidenceRequired => "State or province is required";
    public string ZipCodeRequired => "Zip code is required";
    public string CommonAttention => "Attention";
    public string CommonOk => "OK";
    public string ValidationEmpty => "This field is required";
    public string ValidationError => "The value is not valid";
    public string BaseForceLogout => "Your session has ended. Please log in again.";
    public string BaseOfflineError => "No internet connection. Please try again when you are online.";
    public string PdfViewerNoAvailable => "No PDF viewer is available on this device";
    /// <summary>
    /// TapAndHold, StartSpeaking, RecognizerNotPresent and AllowAccessSpeechRecognition together
    /// cover the voice input messages.
    /// </summary>
    public string TapAndHold => "Tap and hold to record";
    public string RecognizerNotPresent => "Speech recognition is not available on this device";
    public string InvalidPhoneNumber => "The phone number is not valid";
    public string InvalidEmail => "The email address is not valid";
    public string InvalidLocation => "The location is not valid";
    public string NoActionfound => "No app can handle this action";
    public string GenericError => "Something went wrong. Please try again.";
    public string InvalidPDFPath => "The PDF file could not be found";
    /// <summary>
    /// DeleteDatePicker and Clear hold the same word, so the date picker's clear button and other
    /// clear actions read alike.
    /// </summary>
    public string DeleteDatePicker => "Clear";
    /// <summary>
    /// Permission texts come in two kinds: short titles, such as this one and PermissionRequired,
    /// and longer messages that send the user to Settings.
    /// </summary>
    public string CameraPermission => "Camera permission";
    public string PermissionRequired => "Permission required";
    public string PermissionRequiredDetail => "Please grant the permission in Settings to use this feature";
    public string Cancel => "Cancel";
    public string EnterManually => "Enter manually";
    public string CancelDetails => "Are you sure you want to cancel?";
    public string GrantPermissions => "Grant permissions";
    public string Settings => "Settings";
    public string SelectDate => "Select date";
    public string SelectTime => "Select time";
    public string YouNeedToBeOnline => "You need to be online to do this";
    public string Done => "Done";
    public string Search => "Search";
    public string AllowAccessSpeechRecognition => "Please allow access to speech recognition";
    public string SpeechRecognitionAvailableLatestIOS => "Speech recognition needs a newer system version";
    public string StartSpeaking => "Start speaking";
    public string Clear => "Clear";
    public string SignAboveTheLine => "Sign above the line";
    public string CantTakePhoto => "The photo could not be taken";
    public string CameraNotAvailable => "The camera is not available";
    public string CameraPermissionNeeded => "Camera permission is needed";
    public string MicrophonePermissionNeeded => "Microphone permission is needed";
    public string PleaseEnableCamera => "Please enable the camera in Settings";
    public string PleaseEnableMicrophone => "Please enable the microphone in Settings";
    public string Loading => "Loading";
    public string Error => "Error";
    public string MapsNotSupportedInDevice => "Maps are not supported on this device";
    public string NotAValidEmailAddress => "Not a valid email address";
    public string Manual => "Manual";
}
