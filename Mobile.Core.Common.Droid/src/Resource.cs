/*
 * Derives from the generated designer class, so the Resource.Id, Layout and Styleable IDs used in
 * this library resolve here.
 */
namespace Mobile.Core.Common.Droid
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
        public Resource()
        {
        }
    }
}
