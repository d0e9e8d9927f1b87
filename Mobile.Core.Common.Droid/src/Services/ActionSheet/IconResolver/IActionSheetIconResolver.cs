/*
 * Turns an image name into an integer image resource id for action sheets.
 */
namespace Mobile.Core.Common.Droid.Services.ActionSheet.IconResolver
{
    public interface IActionSheetIconResolver
    {
        int ConvertToImageId(string imageName);
    }
}
