namespace Mobile.Core.Mvvm.Common.Navigation;

// A page view model that takes a navigation parameter; it is set before InitializeAsync runs.
public interface IPageParameter<T>
{
    T Param { get; set; }
}
