/*
 * Choices on the appointment details sheet; Edit is the only entry, tagged with its icon.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum AppointmentDetailsActionType
{
    [ActionSheetItem("ic_edit")] Edit
}
