/*
 * Wraps one form of an order for the forms list. The raw status is converted once, and the status
 * badge, the display date and the view and delete permissions are all derived from it.
 */
using System;
using Mobile.Core.Forms.Common;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms;

public class OrderFormItemViewModel : SMFeedItemViewModel
{
    private readonly Guid OrderId;

    private readonly FormStatus Status;

    public OrderFormItemViewModel(Guid param, FormManagerForm entity)
    {
        OrderId = param;
        Entity = entity;
        Status = FormUtilities.ConvertStatus(entity.Status);
        Title = entity.FormName;
        StatusInfo = FormStatusInfo.GetStatusInfo(Status);
        // A form with no modified date gets a null ModifiedDate. Otherwise the date is converted
        // to local time and then formatted.
        ModifiedDate = entity.ModifiedDate?
            .ToLocalTime()
            .ToString(Constants.FormsDateFormat);
    }

    public FormManagerForm Entity { get; }

    public string Title { get; }

    public string ModifiedDate { get; }

    public FormStatusInfo StatusInfo { get; }

    public bool IsViewable => FormUtilities.IsFormInteractionEnabled(Status);

    public bool IsDeletable => FormUtilities.IsFormDeletionEnabled(Status);
}
