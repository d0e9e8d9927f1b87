/*
 * Activity base that creates its page view model from the TinyIoC container during OnCreate and
 * starts its asynchronous initialisation without waiting for it.
 */
using Android.OS;
using Mobile.Core.Common.Droid;
using Mobile.Core.Mvvm.Common.ViewModels;
using System;
using System.Threading.Tasks;
using Android.App;

namespace Mobile.Core.Mvvm.Droid.Views.Activities
{
    public abstract class BaseActivity : BaseCoreCompatActivity
    {
        protected override int LayoutResource { get; }

        protected override int ToolbarResource { get; }
    }

    public abstract class BaseActivity<TViewModel> : BaseActivity where TViewModel : PageViewModel
    {
        protected TViewModel ViewModel { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel = TinyIoC.TinyIoCContainer.Current.Resolve<TViewModel>();
            // The hook runs after the view model is resolved but before InitializeAsync is called,
            // so it sees a model that is not yet initialised.
            OnViewModelCreated();
            // The continuation runs only if initialisation faults, and then it only logs the
            // exception.
            ViewModel.InitializeAsync().ContinueWith(FaultCallBack, TaskContinuationOptions.OnlyOnFaulted);
        }

        protected virtual void OnViewModelCreated()
        {
        }

        void FaultCallBack(Task task)
        {
            Console.WriteLine($"--> {task.Exception}");
            Logger.Error(task.Exception);
            Console.WriteLine("Something went wrong on BaseActivity init");
        }
    }
}
