namespace Mobile.Core.Forms.Common
{
    public static class Constants
    {
        public const string StandardFormDateFormat = "MM/dd/yyyy";

        /// <summary>
        /// Role names that mark a field as filled at the office (desk) or by the customer.
        /// </summary>
        public const string OfficeRole = "Office";
        public const string FacilityRole = "Customer";

        /// <summary>
        /// Which fields the editor shows: all, only the required ones, or only the signatures.
        /// </summary>
        public enum ViewMode
        {
            Default,
            FieldsRequired,
            SignaturesOnly,
            Required = FieldsRequired,
            Sign = SignaturesOnly
        }
    }
}
