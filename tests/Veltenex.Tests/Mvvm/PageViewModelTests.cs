/*
 * Checks how a page gets its view model. ResolveAndSetBindingContext is expected to create
 * DetailViewModel with its [Inject] properties already set when its constructor body runs, and a
 * parameter assigned afterwards is expected to be visible once InitializeAsync runs. The test
 * first registers GreetingService as a singleton in the shared TinyIoC container.
 */
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Common.BindingContext.Extensions;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Mvvm.Common.ViewModels;
using TinyIoC;
using Xunit;

namespace Veltenex.Tests.Mvvm;

public class PageViewModelTests
{
    public class GreetingService
    {
        public string Greeting => "hello";
    }

    public class DetailViewModel : PageViewModel, IPageParameter<Guid>
    {
        /// <summary>
        /// Reads the injected service during construction; ?. leaves null rather than throwing if
        /// it is not yet set, so the assertion reports the miss.
        /// </summary>
        public DetailViewModel() => GreetingInConstructor = Greetings?.Greeting;

        [Inject]
        public GreetingService Greetings { get; set; }

        public string GreetingInConstructor { get; }

        public Guid Param { get; set; }

        public Guid ParamSeenByInitialize { get; private set; }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Copies Param after the base initialization, showing what InitializeAsync can see of
            // a value assigned before it was called.
            ParamSeenByInitialize = Param;
        }
    }

    private class Page : IBindingContextOwner<DetailViewModel>
    {
        public IBindingContext BindingContext { get; set; }
        public DetailViewModel ViewModel { get => (DetailViewModel)BindingContext; set => BindingContext = value; }
        public void BindingContextChanged() { }
    }

    [Fact]
    public async Task ResolvedPageHasItsInjectionsInTheConstructorAndItsParamInInitialize()
    {
        TinyIoCContainer.Current.Register<GreetingService>().AsSingleton();
        var page = new Page();
        var id = Guid.NewGuid();

        page.ResolveAndSetBindingContext();
        ((IPageParameter<Guid>)page.ViewModel).Param = id;
        await page.ViewModel.InitializeAsync();

        Assert.Equal("hello", page.ViewModel.GreetingInConstructor);
        Assert.Equal(id, page.ViewModel.ParamSeenByInitialize);
    }
}
