/*
 * Runs the check-deposit flow against the FTNI service. It gets or reuses a session token kept in
 * the secure store, uploads the front and back photos saved in private documents, and asks the
 * service for image quality analysis. It then compares the amount the service read with the amount
 * the user entered, and finally posts the payment. ProcessCheck returns a WrongCredentials error
 * until StartSession has recorded a device id and credentials; it then revalidates the session
 * itself before touching images. Every failure becomes an FTNIError with localized texts and a
 * Resolution, and ProcessCheck deletes the photos that Resolution names.
 */
using Mobile.Core.BL.Managers;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Mobile.Core.DL;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Net;
using TinyIoC;
using Mobile.Core.CheckScanner.Common.Interfaces;

namespace Mobile.Core.CheckScanner.Common.FTNI
{
    public class FTNIManager : BaseManager
    {
        /// <summary>
        /// Key of the FTNISession entry in the secure store, so a later StartSession can reuse a
        /// token saved earlier.
        /// </summary>
        private const string SessionKey = "FTNISession";

        /// <summary>
        /// Full paths of the two photos, built once in the constructor from the shared file names;
        /// HasFrontImage, GetImage and the delete helpers all use them, and SubmitCheckImage
        /// rebuilds the same paths from the same names.
        /// </summary>
        private readonly string FrontImagePath;
        private readonly string BackImagePath;
        protected readonly ILogger Logger;

        private readonly FTNIProxy FTNIProxy;
        private readonly IPathUtility PathUtility;
        /// <summary>
        /// Holds the FTNISession: StartSession and RemoveSession read it, and it is written only
        /// when a new session starts.
        /// </summary>
        private readonly ISecureStore SecureStore;
        private readonly IConnectivityStatus ConnectivityStatus;

        /// <summary>
        /// Token of the current session, set when a stored token validates or a new session starts,
        /// and passed to every upload, IQA and submit call; it stays null until one of those
        /// succeeds.
        /// </summary>
        private string SessionToken;
        /// <summary>
        /// DeviceId and Credentials are remembered from the last StartSession so ProcessCheckImpl
        /// can revalidate or restart the session without asking the caller again.
        /// </summary>
        private string DeviceId;
        private FTNICredentials Credentials;

        /// <summary>
        /// Filled by the BuildUp call at the end of the constructor rather than by a constructor
        /// argument; every error builder reads its texts from here.
        /// </summary>
        [Inject]
        public ICheckScannerStrings CheckScannerStrings { get; set; }

        /// <summary>
        /// These server messages are matched verbatim in ProcessServerError, so any difference in
        /// spacing or punctuation falls to the generic unknown error.
        /// </summary>
        protected const string UNSUPPORTED_COUNTRY_PLEASE_TAKE_THIS_CHECK_TO_YOUR_LOCAL_BANK_BRANCH = "Unsupported Country.  Please take this check to your local bank branch.";
        protected const string CANNOT_READ_CHECK = "Cannot read check. Please retake photo. Have steady hands, good lighting, and four check corners visible.";
        protected const string CANNOT_READ_FRONT_CHECK = "Cannot find check in the image. Please retake. Ensure focus and four corners visible.";
        protected const string CANNOT_READ_BACK_CHECK = "Cannot read acct. data on bottom of check. Please retake. Ensure focus and all four corners visible.";

        public FTNIManager(ILogger logger, FTNIProxy ftniProxy, IPathUtility pathUtility, ISecureStore sessionStore, IConnectivityStatus connectivityStatus)
        {
            Logger = logger;
            FTNIProxy = ftniProxy;
            PathUtility = pathUtility;
            SecureStore = sessionStore;
            ConnectivityStatus = connectivityStatus;

            // Photos live in private documents under the names from Constants; the capture side
            // must save them there for HasFrontImage and the upload to find them.
            FrontImagePath = PathUtility.GetAbsolutePath(DocumentPaths.PrivateDocuments, Constants.Constants.CHECK_FRONT_FILENAME);
            BackImagePath = PathUtility.GetAbsolutePath(DocumentPaths.PrivateDocuments, Constants.Constants.CHECK_BACK_FILENAME);

            // Sets the [Inject] CheckScannerStrings property from the current TinyIoC container
            // once the fields above are assigned.
            TinyIoCContainer.Current.BuildUp(this);
        }

        /// <summary>
        /// Remembers the device id and credentials, then prefers the stored token: if the service
        /// reports it active, it becomes SessionToken and is returned with Success set. If there is
        /// no stored token, or validation says inactive or returns nothing, a new session is
        /// started instead.
        /// </summary>
        public async Task<SessionResponse> StartSession(string deviceId, FTNICredentials credentials)
        {
            Logger.Info("FTNI Check Scanning: ValidateSessionToken");
            DeviceId = deviceId;
            Credentials = credentials;

            SessionResponse sessionResponse = new SessionResponse();
            // Starts empty so that a missing stored session goes straight to a new session.
            string ftniSessionToken = "";
            FTNISession existingSession = SecureStore.Retrieve<FTNISession>(SessionKey);
            if (existingSession != null)
            {
                ftniSessionToken = existingSession.Token;
            }

            if (!ftniSessionToken.IsEmpty())
            {
                try
                {
                    FTNISessionValidationResponse sessionValidation = await FTNIProxy.GetSessionValidationAsync(ftniSessionToken);

                    // A null validation result, meaning the reply was not the expected JSON, is
                    // handled like an inactive session.
                    if (sessionValidation != null && sessionValidation.IsActive)
                    {
                        SessionToken = ftniSessionToken;
                        sessionResponse.EncryptedToken = ftniSessionToken;
                        sessionResponse.Success = true;
                        return sessionResponse;
                    }
                    else
                    {
                        return await StartFTNISessionAsync(credentials);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while validating, timeouts included, becomes a server error;
                    // no new session is attempted in that case.
                    Logger.Error("Failed to validate FTNI Session", ex);
                    sessionResponse.FTNIError = ProcessClientError(ErrorType.ServerError);
                    return sessionResponse;
                }
            }
            else
            {
                return await StartFTNISessionAsync(credentials);
            }

        }

        /// <summary>
        /// Signs in with the remembered DeviceId. On success the token is saved both to the secure
        /// store and to SessionToken. A null parse result skips to the server error at the end.
        /// </summary>
        private async Task<SessionResponse> StartFTNISessionAsync(FTNICredentials credentials)
        {
            SessionResponse sessionResponse = new SessionResponse();
            try
            {
                FTNISessionResponse sessionResult = await FTNIProxy.StartSessionAsync(DeviceId, credentials);
                if (sessionResult != null)
                {
                    // Codes 1010 through 1013 inclusive count as wrong credentials; that error's
                    // CloseScanner resolution leaves the photos in place.
                    if (sessionResult.ErrorCode >= 1010 && sessionResult.ErrorCode <= 1013)
                    {
                        sessionResponse.FTNIError = ProcessClientError(ErrorType.WrongCredentials);
                        return sessionResponse;
                    }

                    FTNISession ftniSession = new FTNISession { Token = sessionResult.EncryptedToken };
                    // Storing the token lets the next StartSession revalidate it instead of
                    // signing in again.
                    SecureStore.Store(SessionKey, ftniSession);
                    SessionToken = sessionResult.EncryptedToken;
                    sessionResponse.Success = true;
                    sessionResponse.EncryptedToken = sessionResult.EncryptedToken;
                    return sessionResponse;
                }
            }
            catch (TimeoutException)
            {
                // A direct timeout and a timeout wrapped in a RestException both become Timeout
                // errors. Other exceptions are only logged and fall through to the shared server
                // error below.
                sessionResponse.FTNIError = ProcessClientError(ErrorType.Timeout);
                return sessionResponse;
            }
            catch (RestException rex) when (rex.InnerException is TimeoutException)
            {
                sessionResponse.FTNIError = ProcessClientError(ErrorType.Timeout);
                return sessionResponse;
            }

            catch (Exception ex)
            {
                Logger.Error("Failed to start FTNI Session", ex);
            }

            sessionResponse.FTNIError = ProcessClientError(ErrorType.ServerError);
            return sessionResponse;
        }

        /// <summary>
        /// Reads the photo, Base64-encodes it and posts it with the current token. If the file is
        /// absent nothing is sent and no error is raised.
        /// </summary>
        private async Task SubmitCheckImage(int side, string checkFileName)
        {
            Logger.Info("FTNI Check Scanning: PostCheckImage");

            string imagePath = PathUtility.GetAbsolutePath(DocumentPaths.PrivateDocuments, checkFileName);

            if (PathUtility.FileExists(imagePath))
            {
                byte[] fileBytes = PathUtility.ReadFile(imagePath);
                string encoded = Convert.ToBase64String(fileBytes);

                try
                {
                    var postCheckImageResponse = await FTNIProxy.PostCheckImageAsync(side, encoded, SessionToken);
                    // Only 201 Created counts as accepted. Any other status is thrown, logged and
                    // rethrown, so ProcessCheckImpl's handlers turn it into an error and IQA is
                    // skipped.
                    if (postCheckImageResponse.StatusCode != HttpStatusCode.Created)
                        throw new Exception("Failed to submit check image side " + side);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to submit check image side " + side, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Asks the service to analyse the uploaded images. Only 200 OK returns data; any other
        /// status or exception is logged and rethrown for ProcessCheckImpl to classify.
        /// </summary>
        private async Task<IQAResponse> RetrieveCheckIQA()
        {
            Logger.Info("FTNI Check Scanning: RetrieveCheckIQA");

            try
            {
                RestResponse<IQAResponse> restResponse = await FTNIProxy.IQAAsync(DeviceId, SessionToken);

                if (restResponse.StatusCode == HttpStatusCode.OK)
                {
                    return restResponse.Data;
                }
                else
                {
                    throw new Exception("Failed to retrieve IQA for Check Images");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to retrieve IQA for Check Images", ex);
                throw;
            }
        }

        /// <summary>
        /// Public entry point. It runs the flow and, on failure, deletes only the photos the
        /// error's Resolution names, so the user recaptures just those. Every other resolution
        /// keeps both files. A successful run has already cleared both images inside
        /// ProcessCheckImpl.
        /// </summary>
        public async Task<CheckProcessResponse> ProcessCheck(double checkAmount)
        {
            CheckProcessResponse processStatus = await ProcessCheckImpl(checkAmount);

            if (!processStatus.CheckSubmitSuccessful)
            {
                // For example, the server text CANNOT_READ_BACK_CHECK maps to ClearBackImage, so
                // only checkBack.jpg is deleted and the front photo stays for the next attempt.
                switch (processStatus.FTNIError.Resolution)
                {
                    case ErrorResolution.ClearFrontImage:
                        DeleteFrontImage();
                        break;
                    case ErrorResolution.ClearBackImage:
                        DeleteBackImage();
                        break;
                    case ErrorResolution.ClearBothImages:
                        ClearCheckImageCache();
                        break;
                }
            }
            return processStatus;
        }

        /// <summary>
        /// Two guards come first: no device id or credentials gives WrongCredentials, and no
        /// connection gives NoConnection. After that it revalidates the session, uploads front then
        /// back, runs IQA, checks amount and check number, and posts the payment.
        /// </summary>
        private async Task<CheckProcessResponse> ProcessCheckImpl(double checkAmount)
        {
            Logger.Info("FTNI Check Scanning: ProcessCheck");
            CheckProcessResponse processStatus = new CheckProcessResponse();
            if (DeviceId == null || Credentials == null)
            {
                processStatus.FTNIError = ProcessClientError(ErrorType.WrongCredentials);
                return processStatus;
            }
            else if (!ConnectivityStatus.IsConnected())
            {
                processStatus.FTNIError = ProcessClientError(ErrorType.NoConnection);
                return processStatus;
            }

            try
            {
                // Runs on every attempt, so a stored token that has expired is replaced before any
                // upload.
                SessionResponse sessionResult = await StartSession(DeviceId, Credentials);

                if (!sessionResult.Success)
                {
                    processStatus.FTNIError = sessionResult.FTNIError;
                    return processStatus;
                }

                // Front is uploaded before back. An exception from either skips IQA and lands in
                // the catch blocks below.
                await SubmitCheckImage((int)CheckSide.Front, Constants.Constants.CHECK_FRONT_FILENAME);
                await SubmitCheckImage((int)CheckSide.Back, Constants.Constants.CHECK_BACK_FILENAME);

                IQAResponse iqaResponse = await RetrieveCheckIQA();

                if (iqaResponse.IQAPassed)
                {
                    // Exact double comparison. For example, an entered 125.5 against a read 125.50
                    // passes, while 125.5 against 125.05 returns a mismatch error quoting "
                    // ($125.05)".
                    if (!checkAmount.Equals(iqaResponse.Amount))
                    {
                        processStatus.FTNIError = ProcessMismatchAmountError(iqaResponse.Amount);
                        return processStatus;
                    }

                    // An empty check number gives NoCheckNumber, whose resolution deletes the
                    // front photo for a retake.
                    if (iqaResponse.CheckNumber == string.Empty)
                    {
                        processStatus.FTNIError = ProcessClientError(ErrorType.NoCheckNumber);
                        return processStatus;
                    }

                    processStatus.IQAResponse = iqaResponse;

                    // Builds the payment from the numbers IQA read plus the entered amount. Its
                    // Field2 is a new GUID, which is also returned as PaymentRefId.
                    CheckPayment checkPayment = CreateCheckPaymentForPostProcessing(checkAmount, iqaResponse, Credentials, DeviceId);

                    CheckSubmitResponse checkSubmit = await FTNIProxy.PostCheckAsync(checkPayment, SessionToken);

                    if (checkSubmit != null)
                    {
                        // Status 1 is the only value treated as success; both photos are deleted
                        // only in this case.
                        if (checkSubmit.Status == 1)
                        {
                            processStatus.CheckSubmitResponse = checkSubmit;
                            processStatus.CheckSubmitSuccessful = true;
                            processStatus.PaymentRefId = checkPayment.Field2;

                            ClearCheckImageCache();
                        }
                        else if (checkSubmit.ErrorCode == 3004 && checkSubmit.Message.Contains("Duplicate MICR"))
                        {
                            // A duplicate needs both ErrorCode 3004 and the "Duplicate MICR" text;
                            // code 3004 with any other message goes through ProcessServerError.
                            processStatus.FTNIError = ProcessClientError(ErrorType.Duplicate);
                        }
                        else
                        {
                            processStatus.FTNIError = ProcessServerError(checkSubmit.Message);
                        }
                    }
                    else
                    {
                        processStatus.FTNIError = ProcessClientError(ErrorType.ServerError);
                    }
                }
                else
                {
                    // The IQA rejection text goes to ProcessServerError, which chooses by exact
                    // text which photos to clear.
                    processStatus.FTNIError = ProcessServerError(iqaResponse.IQAMessage);
                }
            }
            catch (TimeoutException)
            {
                // Timeout handling mirrors StartFTNISessionAsync. Any other exception from the
                // uploads, IQA or submit becomes a server error.
                processStatus.FTNIError = ProcessClientError(ErrorType.Timeout);
            }
            catch (RestException rex) when (rex.InnerException is TimeoutException)
            {
                processStatus.FTNIError = ProcessClientError(ErrorType.Timeout);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to process check", ex);
                processStatus.FTNIError = ProcessClientError(ErrorType.ServerError);
            }
            // Checked again at the end so that a run which lost connectivity reports NoConnection,
            // replacing the error recorded above.
            if (!ConnectivityStatus.IsConnected())
            {
                processStatus.FTNIError = ProcessClientError(ErrorType.NoConnection);
            }
            return processStatus;
        }

        /// <summary>
        /// Virtual so subclasses can shape the payment. PayDate is the device's local time, Field3
        /// takes the customer id from the stored Credentials, and EPayCustomerId keeps its default
        /// of -1.
        /// </summary>
        protected virtual CheckPayment CreateCheckPaymentForPostProcessing(double checkAmount, IQAResponse iqa, FTNICredentials credentials, string deviceId)
        {
            return new CheckPayment
            {
                AccountNumber = iqa.AccountNumber,
                ABANumber = iqa.ABANumber,
                CheckNumber = iqa.CheckNumber,
                Amount = checkAmount,
                PayDate = DateTime.Now,
                Field2 = Guid.NewGuid().ToString(),
                Field3 = Credentials.CustomerId
            };
        }

        /// <summary>
        /// Removes both photos; ProcessCheck calls it after a successful submit and for
        /// ClearBothImages, and it is public for outside callers.
        /// </summary>
        public void ClearCheckImageCache()
        {
            DeleteFrontImage();
            DeleteBackImage();
        }

        protected void DeleteFrontImage()
        {
            PathUtility.DeleteFile(FrontImagePath);
        }

        protected void DeleteBackImage()
        {
            PathUtility.DeleteFile(BackImagePath);
        }

        public bool HasFrontImage()
        {
            return PathUtility.FileExists(FrontImagePath);
        }

        public bool HasBackImage()
        {
            return PathUtility.FileExists(BackImagePath);
        }

        /// <summary>
        /// Returns the front photo's bytes when front is true and the back photo's otherwise, read
        /// from the same paths the upload uses.
        /// </summary>
        public byte[] GetImage(bool front)
        {
            string path = BackImagePath;
            if (front)
            {
                path = FrontImagePath;
            }

            return PathUtility.ReadFile(path);
        }
        
        /// <summary>
        /// Deletes the stored token so the next StartSession signs in again; the in-memory
        /// SessionToken is not touched.
        /// </summary>
        public void RemoveSession()
        {
            var existingSession = SecureStore.Retrieve<FTNISession>(SessionKey);
            if (existingSession != null)
            {
                SecureStore.Remove(SessionKey);
            }
        }

        /// <summary>
        /// Logs the error kind and maps it to a localized title and message. Timeout, ServerError
        /// and any kind without a case get the generic server-issue texts with the default
        /// BackToScanner resolution.
        /// </summary>
        protected virtual FTNIError ProcessClientError(ErrorType errorType)
        {
            Logger.Error("FTNI Error - " + errorType.ToString());
            FTNIError ftniError;
            switch (errorType)
            {
                case ErrorType.NoConnection:
                    ftniError = CreateError(
                        CheckScannerStrings.NoInternetConnection,
                        CheckScannerStrings.FTNIClientErrorNoConnection);
                    break;
                case ErrorType.WrongCredentials:
                    ftniError = CreateError(
                        CheckScannerStrings.UpdateCredentials,
                        CheckScannerStrings.FTNIClientErrorWrongCredentials,
                        ErrorResolution.CloseScanner);
                    break;
                case ErrorType.NoCheckNumber:
                    ftniError = CreateError(
                        CheckScannerStrings.RetakeFrontCheckImage,
                        CheckScannerStrings.FTNIClientErrorNoCheckNumber,
                        ErrorResolution.ClearFrontImage);
                    break;
                case ErrorType.Duplicate:
                    ftniError = CreateError(
                        CheckScannerStrings.DuplicateCheckSubmission,
                        CheckScannerStrings.FTNIClientErrorDuplicate);
                    break;
                default:
                    ftniError = CreateError(
                        CheckScannerStrings.ServerIssue,
                        CheckScannerStrings.FTNIClientErrorGeneric);
                    break;
            }
            return ftniError;
        }

        /// <summary>
        /// Matches the server text exactly against the constants above. For example,
        /// CANNOT_READ_CHECK maps to RetakeImages with ClearBothImages. Any unmatched text gives
        /// UnknownError with BackToScanner, so no photo is deleted.
        /// </summary>
        protected virtual FTNIError ProcessServerError(string errorMessage)
        {
            Logger.Error("FTNI Error - " + errorMessage);

            FTNIError ftniError;
            switch (errorMessage)
            {
                // Unsupported country reuses the front-retake texts and clears the front photo.
                case UNSUPPORTED_COUNTRY_PLEASE_TAKE_THIS_CHECK_TO_YOUR_LOCAL_BANK_BRANCH:
                    ftniError = CreateError(
                        CheckScannerStrings.RetakeFrontCheckImage,
                        CheckScannerStrings.FTNIServerErrorCannotReadFrontCheck,
                        ErrorResolution.ClearFrontImage);
                    break;
                case CANNOT_READ_CHECK:
                    ftniError = CreateError(
                        CheckScannerStrings.RetakeImages,
                        CheckScannerStrings.FTNIServerErrorCannotReadCheck,
                        ErrorResolution.ClearBothImages);
                    break;
                case CANNOT_READ_FRONT_CHECK:
                    ftniError = CreateError(
                        CheckScannerStrings.RetakeFrontCheckImage,
                        CheckScannerStrings.FTNIServerErrorCannotReadFrontCheck,
                        ErrorResolution.ClearFrontImage);
                    break;
                case CANNOT_READ_BACK_CHECK:
                    ftniError = CreateError(CheckScannerStrings.RetakeBackCheckImage,
                        CheckScannerStrings.FTNIServerErrorCannotReadBackCheck,
                        ErrorResolution.ClearBackImage);
                    break;
                default:
                    ftniError = CreateError(
                        CheckScannerStrings.UnknownError,
                        CheckScannerStrings.FTNIServerErrorGeneric);
                    break;
            }
            return ftniError;
        }

        protected virtual FTNIError ProcessMismatchAmountError(double iqaAmount)
        {
            // Two decimals inside parentheses, so 42.5 becomes " ($42.50)"; the result is placed
            // into FTNIMismatchAmountError through string.Format.
            string formattedAmount = $" (${iqaAmount:0.00})";
            return CreateError(
                CheckScannerStrings.AmountDoesntMatch,
                string.Format(CheckScannerStrings.FTNIMismatchAmountError, formattedAmount)
                );
        }

        /// <summary>
        /// The default BackToScanner resolution keeps both photos.
        /// </summary>
        protected FTNIError CreateError(
            string title,
            string message,
            ErrorResolution resolution = ErrorResolution.BackToScanner)
        {
            return new FTNIError
            {
                Description = title,
                Message = message,
                Resolution = resolution
            };
        }

        /// <summary>
        /// Client-side failure kinds passed to ProcessClientError; any member without a case there
        /// gets the generic server-issue texts.
        /// </summary>
        protected enum ErrorType
        {
            ServerError,
            NoConnection,
            WrongCredentials,
            NoCheckNumber,
            Duplicate,
            Timeout,
            InitialCredentialsAreNotCorrect,
            CheckFrontCaptureFailed,
            TakingPictureTimeOut
        }
    }
}
