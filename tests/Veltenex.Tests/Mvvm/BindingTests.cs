/*
 * Checks the binding layer end to end. Each test binds properties of a plain Editor or Label to
 * the ScreenViewModel held as the Screen's binding context, through the small Set, then changes
 * one side and reads the other. Bindings are described with Bind, For, To and a mode, conversion
 * or fallback, take effect on Apply, and stop following the view model after Dispose. xUnit builds
 * a new instance per test, so every test starts from Title "first", IsBusy false and a null Item.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Bindings.Converters;
using Mobile.Core.Mvvm.Common.ViewModels;
using Xunit;

namespace Veltenex.Tests.Mvvm;

public class BindingTests
{
    /// <summary>
    /// Nested source object; Name raises change events, so a path through Item sees edits to
    /// whichever item is current.
    /// </summary>
    public class ItemViewModel : FeedItemViewModel
    {
        private string name;
        public string Name { get => name; set => SetProperty(ref name, value); }
    }

    public class ScreenViewModel : PageViewModel
    {
        private string title = "first";
        private bool isBusy;
        private ItemViewModel item;
        public string Title { get => title; set => SetProperty(ref title, value); }
        public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }
        public ItemViewModel Item { get => item; set => SetProperty(ref item, value); }
    }

    // A plain target: the two-way binding hears its changes through INotifyPropertyChanged.
    public class Editor : ObservableObject
    {
        private string text;
        public string Text { get => text; set => SetProperty(ref text, value); }
        /// <summary>
        /// Enabled and Caption raise no change events, so they can only serve as one-way targets.
        /// </summary>
        public bool Enabled { get; set; }
        public string Caption { get; set; }
    }

    public class Screen : IBindingContextOwner
    {
        public IBindingContext BindingContext { get; set; }
        public void BindingContextChanged() { }
    }

    /// <summary>
    /// Each description it creates is registered with AddBindingDescription, so the set's Apply and
    /// Dispose reach it; the parameterless Bind targets the owner itself.
    /// </summary>
    private class Set(Screen owner) : BaseBindingDescriptionSet<Screen, ScreenViewModel>(owner)
    {
        public override BaseBindingDescription<Screen, ScreenViewModel> Bind() => Bind(BindingContextOwner);

        public override BaseBindingDescription<TChild, ScreenViewModel> Bind<TChild>(TChild childTarget)
        {
            var description = new BaseBindingDescription<TChild, ScreenViewModel>(this, BindingContextOwner, childTarget);
            AddBindingDescription(description);
            return description;
        }
    }

    private readonly ScreenViewModel viewModel = new();
    private readonly Editor editor = new();
    private readonly Set set;

    public BindingTests() => set = new Set(new Screen { BindingContext = viewModel });

    [Fact]
    public void OneWayAndConvertedBindingsFollowTheViewModel()
    {
        set.Bind(editor).For(e => e.Caption).To(vm => vm.Title).OneWay()
            .Bind(editor).For(e => e.Enabled).To(vm => vm.IsBusy).WithConversion<InvertBoolConverter>();
        set.Apply();
        // IsBusy starts false, and InvertBoolConverter turns that into true.
        Assert.Equal(("first", true), (editor.Caption, editor.Enabled));

        viewModel.Title = "second";
        viewModel.IsBusy = true;
        Assert.Equal(("second", false), (editor.Caption, editor.Enabled));

        // After Dispose, view model changes no longer reach the editor, so Caption keeps "second".
        set.Dispose();
        viewModel.Title = "third";
        Assert.Equal("second", editor.Caption);
    }

    [Fact]
    public void TwoWayBindingWritesTheTargetsChangeBack()
    {
        set.Bind(editor).For(e => e.Text).To(vm => vm.Title).TwoWay();
        set.Apply();
        Assert.Equal("first", editor.Text);
        // A target that raises no change event is only written to.
        var label = new Label();
        // This binding is created after the set's Apply, so it is applied through its own
        // description.
        set.Bind(label).For(l => l.Text).To(vm => vm.Title).TwoWay().Apply();

        editor.Text = "typed";
        Assert.Equal("typed", viewModel.Title);
        viewModel.Title = "set";
        Assert.Equal(("set", "set"), (editor.Text, label.Text));
    }

    public class Label
    {
        public string Text { get; set; }
    }

    [Fact]
    public void NestedPathFollowsReplacedObjectsAndFallsBackWhileNull()
    {
        set.Bind(editor).For(e => e.Caption).To(vm => vm.Item.Name).WithFallback("none");
        set.Apply();
        Assert.Equal("none", editor.Caption);

        var item = new ItemViewModel { Name = "a" };
        viewModel.Item = item;
        Assert.Equal("a", editor.Caption);
        // Assigning Item moved the subscription to the new object, so changing its Name updates
        // the caption as well.
        item.Name = "b";
        Assert.Equal("b", editor.Caption);
    }
}
