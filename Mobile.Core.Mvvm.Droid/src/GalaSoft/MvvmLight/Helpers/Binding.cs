// Base of a binding kept in a list by views that bind by hand (BaseFragment.DoBind(List<Binding>)).
namespace GalaSoft.MvvmLight.Helpers
{
    public abstract class Binding
    {
    }
}
