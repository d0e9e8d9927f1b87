/*
 * Turns scanner failures into user-facing FTNIError values built from ScannerStrings. Each value
 * is paired with an ErrorResolution that tells the caller what to do next. Client error types and
 * exact server message texts map to specific titles and resolutions, and anything unrecognised
 * becomes the generic unknown error with an Ok resolution. Client and server errors are logged
 * before mapping.
 */
using Mobile.Core;
using Mobile.Core.CheckScanner.Common.FTNI;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Resources;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.CheckScanner
{
    public class SmFTNIManager : FTNIManager
    {
        [Inject] public ICheckScannerContext CheckScannerContext { get; set; }

        public SmFTNIManager(ILogger logger, FTNIProxy ftniProxy, IPathUtility pathUtility, ISecureStore sessionStore,
            IConnectivityStatus connectivityStatus) : base(logger, ftniProxy, pathUtility, sessionStore, connectivityStatus)
        {
        }

        /// <summary>
        /// Only wrong initial credentials ask for a session restart, and a failed front capture
        /// asks for a front retake. The other cases just let the user acknowledge the error.
        /// </summary>
        protected override FTNIError ProcessClientError(ErrorType errorType)
        {
            Logger.Error("FTNI Error - " + errorType);
            switch (errorType)
            {
                case ErrorType.NoConnection:
                    return CreateError(ScannerStrings.NoInternetTitle, ScannerStrings.NoInternetDescription, ErrorResolution.Ok);
                case ErrorType.InitialCredentialsAreNotCorrect:
                    return CreateError(ScannerStrings.CredentialsErrorTitle,
                        ScannerStrings.CredentialsErrorDescription, ErrorResolution.RestartSession);
                case ErrorType.CheckFrontCaptureFailed:
                    return CreateError(ScannerStrings.FrontCheckErrorTitle, ScannerStrings.FrontCheckErrorDescription, ErrorResolution.RetakeFront);
                case ErrorType.TakingPictureTimeOut:
                    return CreateError(ScannerStrings.TimeoutErrorTitle, ScannerStrings.TimeoutErrorDescription, ErrorResolution.Ok);
                default:
                    return CreateError(ScannerStrings.UnknownErrorTitle, ScannerStrings.UnknownErrorDescription, ErrorResolution.Ok);
            }
        }

        protected override FTNIError ProcessServerError(string errorMessage)
        {
            Logger.Error("FTNI Error - " + errorMessage);

            // Matching uses the complete message string, so any change to the server's wording,
            // spacing or punctuation drops the case into the unknown-error default.
            switch (errorMessage)
            {
                case "Cannot read check. Please retake photo. Have steady hands, good lighting, and four check corners visible." :
                    // An unreadable check restarts the whole capture, while the other two
                    // recognised texts ask for only the front or only the back image again.
                    return CreateError(ScannerStrings.CheckErrorTitle, ScannerStrings.CheckErrorDescription, ErrorResolution.RestartCapture);
                case "Cannot find check in the image. Please retake. Ensure focus and four corners visible." :
                    return CreateError(ScannerStrings.FrontCheckErrorTitle, ScannerStrings.FrontCheckErrorDescription, ErrorResolution.RetakeFront);
                case "Cannot read acct. data on bottom of check. Please retake. Ensure focus and all four corners visible.":
                    return CreateError(ScannerStrings.BackCheckErrorTitle, ScannerStrings.BackCheckErrorDescription, ErrorResolution.RetakeBack);
                default:
                    return CreateError(ScannerStrings.UnknownErrorTitle, ScannerStrings.UnknownErrorDescription, ErrorResolution.Ok);
            }            
        }

        /// <summary>
        /// Any amount mismatch produces the same fixed error with an Ok resolution.
        /// </summary>
        protected override FTNIError ProcessMismatchAmountError(double amount)
        {
            return CreateError(ScannerStrings.MismatchAmountErrorTitle,
                ScannerStrings.MismatchAmountErrorDescription, ErrorResolution.Ok);
        }
    }
}
