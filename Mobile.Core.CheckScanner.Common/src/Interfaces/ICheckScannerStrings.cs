/*
 * Localized texts the check scanner shows, with their culture and a number formatter. FTNIManager
 * builds every FTNIError from it, pairing a short title such as RetakeImages with one of the FTNI
 * client or server message texts.
 */
using System.Globalization;

namespace Mobile.Core.CheckScanner.Common.Interfaces
{
    public interface ICheckScannerStrings
    {
        CultureInfo Culture { get; }

        string ViewButtonTitle { get; }

        string ProcessCheckPageTitle { get; }

        string ProcessCheckButtonText { get; }

        string WrongAmountText { get; }

        string ProcessingCheck { get; }

        string SettingUpCamera { get; }

        string Cancel { get; }

        string Ok { get; }

        string Retake { get; }

        string UseImage { get; }

        string FrontDescriptionText { get; }

        string BackDescriptionText { get; }

        string PhotoHint { get; }

        string NoFlash { get; }

        string SuccessfulProcessedAmountFormat { get; }

        string CheckAmount { get; }

        string Back { get; }

        string Front { get; }

        string ContrastingBackgroundWarning { get; }

        string DoubleToString(double val);

        string GrantPermission { get; }

        string Settings { get; }

        /// <summary>
        /// The titles from NoInternetConnection to AmountDoesntMatch become FTNIError.Description,
        /// and the FTNI texts below become FTNIError.Message.
        /// </summary>
        string NoInternetConnection { get; }

        string UpdateCredentials { get; }

        string RetakeFrontCheckImage { get; }

        string DuplicateCheckSubmission { get; }

        string ServerIssue { get; }

        string RetakeImages { get; }

        string RetakeBackCheckImage { get; }

        string UnknownError { get; }

        string AmountDoesntMatch { get; }

        string FTNIClientErrorNoConnection { get; }

        string FTNIClientErrorWrongCredentials { get; }

        string FTNIClientErrorNoCheckNumber { get; }

        string FTNIClientErrorDuplicate { get; }

        string FTNIClientErrorGeneric { get; }

        string FTNIServerErrorCannotReadCheck { get; }

        string FTNIServerErrorCannotReadFrontCheck { get; }

        string FTNIServerErrorCannotReadBackCheck { get; }

        string FTNIServerErrorGeneric { get; }

        /// <summary>
        /// Used as a format string: its {0} receives the read amount, for example " ($42.50)".
        /// </summary>
        string FTNIMismatchAmountError { get; }
    }
}
