/*
 * Adapts the core's ScannerStrings resources to the check scanner module's ICheckScannerStrings
 * contract and supplies the culture used to format amounts. The text getters read resource entries
 * at each access. Currency formatting always uses a fixed en-US culture, whatever culture the
 * device is set to.
 */
using System.Globalization;
using Mobile.Core.CheckScanner.Common.Interfaces;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.Services.Scanner;

public class CheckScannerStrings : ICheckScannerStrings
{
    public string ViewButtonTitle => ScannerStrings.View;

    public string ProcessCheckPageTitle => ScannerStrings.ScanCheck;

    public string ProcessCheckButtonText => ScannerStrings.ProcessCheck;

    public string WrongAmountText => ScannerStrings.AmountMustBeHigherThan0;

    public string ProcessingCheck => ScannerStrings.Processingcheck;

    public string SettingUpCamera => ScannerStrings.SettingUpCamera;

    public string Cancel => ScannerStrings.Cancel;

    public string Ok => ScannerStrings.Ok;

    public string Retake => ScannerStrings.Retake;

    public string UseImage => ScannerStrings.UseImage;

    public string FrontDescriptionText => ScannerStrings.CheckFront;

    public string BackDescriptionText => ScannerStrings.CheckBack;

    /// <summary>
    /// PhotoHint and ContrastingBackgroundWarning both read CheckContrastingBackground, so one
    /// resource edit changes both members.
    /// </summary>
    public string PhotoHint => ScannerStrings.CheckContrastingBackground;

    public string NoFlash => ScannerStrings.FlashNotAvailableDevice;

    public string SuccessfulProcessedAmountFormat => ScannerStrings.xCheckProcessed;

    public string CheckAmount => ScannerStrings.CheckAmount;

    public string Back => ScannerStrings.Back;

    public string Front => ScannerStrings.Front;

    public string ContrastingBackgroundWarning => ScannerStrings.CheckContrastingBackground;

    /// <summary>
    /// Created once per instance by the initializer and never replaced. Because it is the specific
    /// en-US culture, amounts use the dollar sign and comma grouping even on devices set to other
    /// cultures.
    /// </summary>
    public CultureInfo Culture { get; } = CultureInfo.CreateSpecificCulture("en-US");

    /// <summary>
    /// C2 is the standard currency format with two decimals, so 1234.5 becomes "$1,234.50" and 0
    /// becomes "$0.00".
    /// </summary>
    public string DoubleToString(double val) => val.ToString("C2", Culture);

    public string GrantPermission => ScannerStrings.GrantPermissions;

    public string Settings => ScannerStrings.Settings;

    /// <summary>
    /// Several titles read keys with different names, such as NoInternetTitle and
    /// CredentialsErrorTitle, and the FTNI members below read the matching description keys.
    /// </summary>
    public string NoInternetConnection => ScannerStrings.NoInternetTitle;

    public string UpdateCredentials => ScannerStrings.CredentialsErrorTitle;

    public string RetakeFrontCheckImage => ScannerStrings.FrontCheckErrorTitle;

    public string DuplicateCheckSubmission => ScannerStrings.DuplicateCheckSubmission;

    public string ServerIssue => ScannerStrings.ServerIssue;

    public string RetakeImages => ScannerStrings.RetakeImages;

    public string RetakeBackCheckImage => ScannerStrings.BackCheckErrorTitle;

    public string UnknownError => ScannerStrings.UnknownErrorTitle;

    public string AmountDoesntMatch => ScannerStrings.AmountDoesntMatch;

    /// <summary>
    /// The FTNI members mix their sources. Some read a key of the same name, while others reuse the
    /// Description keys that pair with the title members above, such as NoInternetDescription.
    /// </summary>
    public string FTNIClientErrorNoConnection => ScannerStrings.NoInternetDescription;

    public string FTNIClientErrorWrongCredentials => ScannerStrings.CredentialsErrorDescription;

    public string FTNIClientErrorNoCheckNumber => ScannerStrings.FTNIClientErrorNoCheckNumber;

    public string FTNIClientErrorDuplicate => ScannerStrings.FTNIClientErrorDuplicate;

    public string FTNIClientErrorGeneric => ScannerStrings.FTNIClientErrorGeneric;

    public string FTNIServerErrorCannotReadCheck => ScannerStrings.FTNIServerErrorCannotReadCheck;

    public string FTNIServerErrorCannotReadFrontCheck => ScannerStrings.FrontCheckErrorDescription;

    public string FTNIServerErrorCannotReadBackCheck => ScannerStrings.BackCheckErrorDescription;

    public string FTNIServerErrorGeneric => ScannerStrings.UnknownErrorDescription;

    public string FTNIMismatchAmountError => ScannerStrings.FTNIMismatchAmountError;
}
