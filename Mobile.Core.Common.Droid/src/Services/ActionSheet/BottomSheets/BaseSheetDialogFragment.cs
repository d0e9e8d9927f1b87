/*
 * Turns a bottom-sheet dialog into an awaitable call. ShowAsync shows the fragment and returns a
 * task, subclasses set Result while the sheet is open, and dismissal completes the task with that
 * Result. OnCreateView and OnViewCreated are sealed, so subclasses only supply the layout id and
 * the two init hooks, which run in that order.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Mobile.Core.Utilities;

#pragma warning disable
namespace Mobile.Core.Common.Droid.Services.ActionSheet.BottomSheets
{
public abstract class BaseSheetDialogFragment<TResult> : BottomSheetDialogFragment
{
	private TaskCompletionSource<OptionalResult<TResult>> taskCompletionSource;
	
	protected abstract int SheetResourceId { get; }
	
	protected OptionalResult<TResult> Result { get; set; }

	public override sealed View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	{
		return inflater.Inflate(SheetResourceId, container, false);
	}
	public Task<OptionalResult<TResult>> ShowAsync(string tag)
	{
		var manager = GetFragmentManager();
		// Showing again while an earlier call is pending ends that call's task with None, so its
		// awaiter isn't left waiting.
		taskCompletionSource?.TrySetResult(OptionalResult<TResult>.None);
		taskCompletionSource = new TaskCompletionSource<OptionalResult<TResult>>();
		Show(manager, tag);

		return taskCompletionSource.Task;
	}

	protected abstract FragmentManager GetFragmentManager();

	public override sealed void OnViewCreated(View view, Bundle savedInstanceState)
	{
		base.OnViewCreated(view, savedInstanceState);
		// Reset each time the view is built, so closing without a choice yields None.
		Result = OptionalResult<TResult>.None;
		InitBottomSheet();
		InitBottomSheetContent();
	}
	
	protected abstract void InitBottomSheet();

	protected abstract void InitBottomSheetContent();

	public override void OnDismiss(IDialogInterface dialog)
	{
		base.OnDismiss(dialog);
		taskCompletionSource?.SetResult(Result);
	}
}
}
