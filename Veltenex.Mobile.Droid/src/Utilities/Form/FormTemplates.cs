using Android.App;
using Mobile.Core.DL;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Droid;
using TinyIoC;
using Veltenex.Mobile.Core.Managers.Form.Entities.Templates;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.ServerAccess.Proxies;

namespace Veltenex.Mobile.Droid.Utilities.Form;

/// <summary>
/// The form templates of the company: a tapped template starts a new form for the order, the
/// bookmark icon (its row has flipped the flag) adds or removes the template from the user's favourites (and its section at once).
/// </summary>
[Activity]
public class FormTemplates : BaseFormTemplates
{
    [Inject] public FormsProxy FormsProxy { get; set; }
    [Inject] public DatabaseProxy DbProxy { get; set; }
    [Inject] public ILookUpManager LookUpManager { get; set; }

    public override async void OnTemplateItemClick(CommonFormManagerTemplate arg)
    {
        var formUtil = new FormUtil(this, Guid.Parse(Intent.GetStringExtra(FormUtil.OrderIdKey)));
        await formUtil.OpenNewFormAsync(int.Parse(arg.TemplateId), Guid.Parse(Intent.GetStringExtra(FormUtil.ClientIdKey)));
    }

    public override async void OnBookmarkIconClick(CommonFormManagerTemplate arg)
    {
        UpdateTemplatesList(AllFormManagerTemplate);
        var template = (await DbProxy.AllWithChildrenAsync<FormManagerTemplate>()).FirstOrDefault(t => t.TemplateId.ToString() == arg.TemplateId);
        if (template != null)
        {
            template.IsBookmarked = arg.IsBookmarked;
            await DbProxy.SaveWithChildrenAsync(template);
        }

        var employee = await LookUpManager.GetLoggedEmployeesAsync();
        await FormsProxy.UpsertBookmarkedTemplates(int.Parse(arg.TemplateId), arg.IsBookmarked, employee?.EmpId);
    }

    public override int GetBookmarkIcon(bool arg) =>
        arg ? Resource.Drawable.ic_bookmark_on : Resource.Drawable.ic_bookmark_off;
}
