/*
 * Checks the Mobile.Core.Mvvm.Droid bindings on real Android views: a row holder binds an EditText
 * both ways, a button to a command and a TextView's visibility through a converter, and a fragment
 * creates its view model when the fragment manager adds it. Each test gets a new class instance,
 * so the constructor installs the main queue, registers the Android target bindings factory in
 * TinyIoC and binds a fresh row. Changes to view model properties show in the views at once, while
 * fragment work waits for MainQueue.RunUntilIdle.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.Bindings.Services;
using Mobile.Core.Mvvm.Common.ViewModels;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Bindings.Services;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using TinyIoC;
using Xunit;

namespace Veltenex.Tests.Droid;

// Mobile.Core.Mvvm.Droid's binding set, target bindings and fragment base on the Android stand-in (its main queue is shared, so these run one at a time).
[Collection("Android main queue")]
public class MvvmDroidTests
{
    public class RowViewModel : FeedItemViewModel
    {
        private string name = "Ann";
        private string note;
        /// <summary>
        /// A changed Name raises the save command's can-execute state again, which is what enables
        /// or disables the bound button.
        /// </summary>
        public string Name { get => name; set { if (SetProperty(ref name, value)) SaveCommand.NotifyCanExecuteChanged(); } }
        public string Note { get => note; set => SetProperty(ref note, value); }
        public int Saves { get; private set; }
        public IRelayCommand SaveCommand { get; }
        /// <summary>
        /// Each save adds one to Saves, and saving is allowed only while Name is not empty.
        /// </summary>
        public RowViewModel() => SaveCommand = new RelayCommand(() => Saves++, () => Name != "");
    }

    private class RowHolder(LinearLayout row) : BaseItemViewHolder<RowViewModel>(row)
    {
        /// <summary>
        /// Fields initialise in order, so the row holds the name box, the button and the note in
        /// that order.
        /// </summary>
        public readonly EditText Name = Add(row, new EditText(row.Context));
        public readonly Button Save = Add(row, new Button(row.Context));
        public readonly TextView Note = Add(row, new TextView(row.Context));

        private static T Add<T>(ViewGroup row, T view) where T : View
        {
            row.AddView(view);
            return view;
        }

        /// <summary>
        /// TwoWay lets typing in the box set Name; the converter hides the note while its text is
        /// null or empty.
        /// </summary>
        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<RowViewModel>, RowViewModel> set)
        {
            set.Bind(Name).For(v => v.Text).To(vm => vm.Name).TwoWay();
            set.Bind(Save).For(v => v.BindClick()).To(vm => vm.SaveCommand);
            set.Bind(Note).For(v => v.BindHidden()).To(vm => vm.Note).WithConversion<StringVisibilityGoneConverter>();
        }
    }

    public class NotesViewModel : PageViewModel
    {
        public bool Initialized { get; private set; }

        public override Task InitializeAsync()
        {
            Initialized = true;
            return base.InitializeAsync();
        }
    }

    private class NotesFragment : BaseFragment<NotesViewModel>
    {
        protected override int ResourceLayoutId => _Microsoft.Android.Resource.Designer.Resource.Layout.item_suggested_value;
    }

    /// <summary>
    /// Each test gets a fresh row and holder.
    /// </summary>
    private readonly RowViewModel row = new();
    private readonly RowHolder holder = new(new LinearLayout(Application.Context));

    public MvvmDroidTests()
    {
        MainQueue.Install();
        // Registered as a singleton before the holder binds below.
        TinyIoCContainer.Current.Register<BaseTargetBindingsFactory, AndroidTargetBindingsFactory>().AsSingleton();
        holder.ViewModel = row;
        // Binding happens here, so every test starts with the views already showing the row.
        holder.BindingContextChanged();
    }

    [Fact]
    public void EditTextIsBoundBothWaysAndTheButtonFollowsAndRunsTheCommand()
    {
        Assert.Equal("Ann", holder.Name.Text);
        // Appending text in the box updates Name through the two-way binding.
        holder.Name.Append(" Lee");
        Assert.Equal("Ann Lee", row.Name);
        row.Name = "";
        // An empty name disables the button through the command's CanExecute.
        Assert.False(holder.Save.Enabled);
        row.Name = "Bo";
        Assert.Equal("Bo", holder.Name.Text);
        Assert.True(holder.Save.Enabled);

        holder.Save.PerformClick();
        Assert.Equal(1, row.Saves);
    }

    [Fact]
    public void HiddenBindingWithConverterHidesAndShowsTheView()
    {
        // Note starts as null, so the note view starts gone.
        Assert.Equal(ViewStates.Gone, holder.Note.Visibility);
        row.Note = "call first";
        Assert.Equal(ViewStates.Visible, holder.Note.Visibility);
        row.Note = "";
        Assert.Equal(ViewStates.Gone, holder.Note.Visibility);
    }

    [Fact]
    public void FragmentAddedByTheManagerCreatesAndInitialisesItsViewModel()
    {
        Application.Context.StartActivity(new Intent(Application.Context, typeof(AppCompatActivity)));
        MainQueue.RunUntilIdle();
        var activity = (AppCompatActivity)ActivityThread.Current;
        var fragment = new NotesFragment();

        // Commit only queues the transaction, so no view model exists yet.
        activity.SupportFragmentManager.BeginTransaction().Add(Android.Resource.Id.Content, fragment).Commit();
        Assert.Null(fragment.ViewModel);
        MainQueue.RunUntilIdle();

        // Running the queue creates the view and then the view model, initialises it and marks it
        // active.
        Assert.True(fragment.ViewModel.Initialized);
        Assert.True(fragment.ViewModel.IsActive);
        // The layout's root view is a TextView.
        Assert.IsType<TextView>(fragment.View);
        activity.Finish();
        MainQueue.RunUntilIdle();
        // Finishing the activity destroys the fragment, which drops its view model.
        Assert.Null(fragment.ViewModel);
    }
}
