using System;
using System.Collections.Generic;
using System.Linq;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// One widget of a form field. FieldName is the PDF field's full name (shared by the widgets of
    /// a radio group); FieldType is Text, Checkbox, Radio, Dropdown, Signature or ImageFile. A
    /// checkbox or radio widget holds "true" when checked; a signature or image the local file name.
    /// </summary>
    public class PDFObject
    {
        public string FieldId { get; set; }
        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        public string FieldType { get; set; }
        public string FieldValue { get; set; }
        public string FieldExportValue { get; set; }
        public int TabOrder { get; set; }
        public bool Required { get; set; }
        public bool ReadOnly { get; set; }
        public bool EditAfterCustomerSign { get; set; }
        public bool IsImageFromCoreApp { get; set; }
        public List<OptionList> OptionList { get; set; }
        public List<(string Value, string Description)> AutoFillOptions { get; set; }
        public MappedData MappedData { get; set; }
        public List<Permission> Permissions { get; set; }

        public string GetPdfFieldName() => FieldName;

        public string GetDisplayName() => string.IsNullOrEmpty(DisplayName) ? FieldName : DisplayName;

        /// <summary>
        /// The mapped data type (e.g. Date) when there is one, else the field type.
        /// </summary>
        public string GetPdfObjectType() => string.IsNullOrEmpty(MappedData?.FieldType) ? FieldType : MappedData.FieldType;

        public bool IsCurrency() => MappedData?.FieldType == "Currency";

        public bool IsNumeric() => MappedData?.FieldType == "Number" || IsCurrency();

        /// <summary>
        /// A text field whose value is picked from a list.
        /// </summary>
        public bool IsDropDownOnTextField() => FieldType == "Text" && (OptionList?.Any() == true || AutoFillOptions?.Any() == true);

        public bool IsAutoFill() => !string.IsNullOrEmpty(MappedData?.Name);

        /// <summary>
        /// A field the customer fills.
        /// </summary>
        public bool IsFieldCustomer() => Permissions?.Any(p => p.CanEdit && p.Role == Constants.FacilityRole) == true;

        public bool IsChecked() => string.Equals(FieldValue, "true", StringComparison.OrdinalIgnoreCase);

        public bool IsFilled() => FieldType == "Checkbox" || FieldType == "Radio" ? IsChecked() : !string.IsNullOrEmpty(FieldValue);

        /// <summary>
        /// A field with no permissions may be filled by anyone; otherwise one of the given roles must
        /// be allowed.
        /// </summary>
        public bool IsEditableBy(IEnumerable<string> roles)
            => Permissions == null || Permissions.Count == 0 || Permissions.Any(p => p.CanEdit && roles != null && roles.Contains(p.Role));

        /// <summary>
        /// Read-only fields, fields of a signed form (unless EditAfterCustomerSign) and fields of other
        /// roles are closed; checkFormStatus also closes every field of a completed, cancelled or
        /// declined form.
        /// </summary>
        public bool IsEditable(List<string> techRoles, int status, bool checkFormStatus = true)
        {
            if (ReadOnly)
                return false;
            if (status == (int)FormStatus.Signed && !EditAfterCustomerSign)
                return false;
            if (checkFormStatus && (status == (int)FormStatus.Complete || status == (int)FormStatus.Canceled || status == (int)FormStatus.Declined))
                return false;
            return IsEditableBy(techRoles);
        }

        public FieldStyle GetFieldStyle(List<string> techRoles, int status)
        {
            if (ReadOnly)
                return FieldStyle.ReadOnly;
            if (IsEditable(techRoles, status))
                return IsFilled() ? FieldStyle.Completed : FieldStyle.Editable;
            if (Permissions?.Any(p => p.CanEdit && p.Role == Constants.OfficeRole) == true)
                return FieldStyle.OfficeRoleEditable;
            if (IsFieldCustomer())
                return FieldStyle.FacilityRoleEditable;
            return FieldStyle.NoEdit;
        }

        /// <summary>
        /// The roles, other than the given ones, that may fill the field.
        /// </summary>
        public string GetAssignedToRoleAsString(List<string> techRoles)
            => string.Join(", ", (Permissions ?? new List<Permission>())
                .Where(p => p.CanEdit && (techRoles == null || !techRoles.Contains(p.Role)))
                .Select(p => p.Role));
    }
}
