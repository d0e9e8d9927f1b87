using Android.App;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Droid;
using TinyIoC;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.ServerAccess.Proxies;

namespace Veltenex.Mobile.Droid.Utilities.Form;

/// <summary>
/// The form templates of the company: a tapped template starts a new form for the order, the
/// bookmark icon adds or removes the template from the user's favourites.
/// </summary>
[Activity]
public class FormTemplates : BaseFormTemplates
{
    [Inject] public FormsProxy FormsProxy { get; set; }
    [Inject] public ILookUpManager LookUpManager { get; set; }

    public override async void OnTemplateItemClick(CommonFormManagerTemplate arg)
    {
        var formUtil = new FormUtil(this, Guid.Parse(Intent.GetStringExtra(FormUtil.OrderIdKey)));
        await formUtil.OpenNewFormAsync(int.Parse(arg.TemplateId), Guid.Parse(Intent.GetStringExtra(FormUtil.ClientIdKey)));
    }

    public override async void OnBookmarkIconClick(CommonFormManagerTemplate arg)
    {
        arg.IsBookmarked = !arg.IsBookmarked;
        RefreshTemplatesList();
        var employee = await LookUpManager.GetLoggedEmployeesAsync();
        await FormsProxy.UpsertBookmarkedTemplates(int.Parse(arg.TemplateId), arg.IsBookmarked, employee?.EmpId);
    }

    public override int GetBookmarkIcon(bool arg) =>
        arg ? Android.Resource.Drawable.StarBigOn : Android.Resource.Drawable.StarBigOff;
}
