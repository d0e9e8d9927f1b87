namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// How a field is drawn: who may fill it and whether it is done.
    /// </summary>
    public enum FieldStyle
    {
        Editable,
        Completed,
        ReadOnly,
        NoEdit,
        OfficeRoleEditable,
        FacilityRoleEditable,
        ConditionerField
    }
}
