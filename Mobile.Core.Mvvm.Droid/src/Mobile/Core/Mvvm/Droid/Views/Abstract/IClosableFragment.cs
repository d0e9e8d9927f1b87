namespace Mobile.Core.Mvvm.Droid.Views.Abstract
{
    /// <summary>
    /// A full-screen page that closes through its view model's go-back command.
    /// </summary>
    public interface IClosableFragment
    {
        void ExecuteGoBackCommand();
    }
}
