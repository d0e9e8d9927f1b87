namespace Mobile.Core.Forms.Droid {
	/// <summary>
	/// For reasons we don't know, Xamarin's resource designer isn't generating
	/// the types properly for the Resource.Class suffixes. This fixes that.
	/// </summary>
	public class Resource : global::_Microsoft.Android.Resource.Designer.Resource {	
	}
}
