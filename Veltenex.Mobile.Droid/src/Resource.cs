namespace Veltenex.Mobile.Droid
{
    /// <summary>
    /// Exposes the generated designer resource ids under the app's namespace (Resource.Layout,
    /// Resource.Id and the like).
    /// </summary>
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
