/*
 * Image quality analysis reply. ProcessCheck uses the pass flag, the message, the amount, and the
 * account, ABA and check numbers that fill CheckPayment.
 */
namespace Mobile.Core.CheckScanner.Common.FTNI
{
    public class IQAResponse
    {
        public bool HasFrontImage { get; set; }
        public bool HasBackImage { get; set; }
        public bool HasTransactionId { get; set; }
        public bool IQAPerformed { get; set; }
        public bool IQAPassed { get; set; }
        public string IQAMessage { get; set; }
        public double Amount { get; set; }
        public string AccountNumber { get; set; }
        public string ABANumber { get; set; }
        public string CheckNumber { get; set; }
    }
}
