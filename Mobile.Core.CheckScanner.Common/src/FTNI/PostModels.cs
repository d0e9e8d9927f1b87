/*
 * Shapes for posting a check payment and reporting the outcome. CheckPayment is sent as JSON and
 * CheckSubmitResponse is parsed from the reply. CheckProcessResponse bundles the outcome with an
 * FTNIError whose ErrorResolution tells ProcessCheck which photos to delete.
 */
using System;

namespace Mobile.Core.CheckScanner.Common.FTNI
{
    public class CheckPayment
    {
        public string AccountNumber { get; set; }
        public string ABANumber { get; set; }
        public string CheckNumber { get; set; }
        public double Amount { get; set; }
        public DateTime PayDate { get; set; }
        /// <summary>
        /// Field2 holds a new GUID for each payment, which ProcessCheck also returns as
        /// PaymentRefId; Field3 holds the customer id.
        /// </summary>
        public string Field2 { get; set; }
        public string Field3 { get; set; }
        /// <summary>
        /// A public field rather than a property, yet still serialized;
        /// CreateCheckPaymentForPostProcessing leaves it at -1.
        /// </summary>
        public int EPayCustomerId = -1;
    }

    public class CheckSubmitResponse
    {
        /// <summary>
        /// FTNIManager treats only Status 1 as a successful submit.
        /// </summary>
        public int Status { get; set; }
        public string StatusFlag { get; set; }
        public int PaymentType { get; set; }
        public string Message { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorCodeFlag { get; set; }
        public string EmailAddress { get; set; }
        public string AccountMask { get; set; }
        public string CustomerNumber { get; set; }
        public int ItemNumber { get; set; }
        public double Amount { get; set; }
        public DateTime PayDate { get; set; }
        public string PayorName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public int EPayCustomerId { get; set; }
        public bool CanSendReceipt { get; set; }
        public int ImageCount { get; set; }
    }

    public class CheckProcessResponse
    {
        /// <summary>
        /// When false, FTNIError is set; when true, CheckSubmitResponse, IQAResponse and
        /// PaymentRefId are filled.
        /// </summary>
        public bool CheckSubmitSuccessful { get; set; }
        public FTNIError FTNIError { get; set; }
        public IQAResponse IQAResponse { get; set; }
        public CheckSubmitResponse CheckSubmitResponse { get; set; }
        public string PaymentRefId { get; set; }
    }

    public class FTNIError
    {
        public string Description { get; set; }
        public string Message { get; set; }
        public ErrorResolution Resolution { get; set; }
    }

    /// <summary>
    /// Only ClearFrontImage, ClearBackImage and ClearBothImages make ProcessCheck delete files;
    /// other values leave both photos for the caller to handle.
    /// </summary>
    public enum ErrorResolution
    {
        BackToScanner,
        ClearFrontImage,
        ClearBackImage,
        ClearBothImages,
        CloseScanner,
        Ok,
        RestartCapture,
        RestartSession,
        RetakeFront,
        RetakeBack
    }
}
