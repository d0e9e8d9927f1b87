using System.Linq;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// Progress of the user on the required fields assigned to him.
    /// </summary>
    public class FillingOutFormArgs
    {
        public int RequiredFieldsAssignedToMeCount { get; set; }
        public int RequiredFieldsAssignedToMeCompletedCount { get; set; }

        /// <summary>
        /// The form can be completed once every required field, whoever fills it, is filled.
        /// </summary>
        public bool ShowCompleteOption(CommonFormManagerFormData formData)
            => formData.GetAllPdfObject().Where(o => o.Required).All(o => formData.IsFieldFilled(o.FieldName));
    }
}
