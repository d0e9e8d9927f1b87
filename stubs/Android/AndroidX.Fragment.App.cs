// Stand-in for AndroidX: AndroidX.Fragment.App. Fragments get Android's lifecycle calls, in order,
// when a FragmentManager adds, replaces, removes, shows or pops them; managers follow the state of
// their activity or parent fragment; the back stack is kept.
namespace AndroidX.Fragment.App;

using Activity = global::Android.App.Activity;
using ActivityThread = global::Android.App.ActivityThread;
using Bundle = global::Android.OS.Bundle;
using Configuration = global::Android.Content.Res.Configuration;
using Context = global::Android.Content.Context;
using Dialog = global::Android.App.Dialog;
using IDialogInterface = global::Android.Content.IDialogInterface;
using ILifecycleOwner = global::AndroidX.Lifecycle.ILifecycleOwner;
using IMenu = global::Android.Views.IMenu;
using IMenuItem = global::Android.Views.IMenuItem;
using Intent = global::Android.Content.Intent;
using JniHandleOwnership = global::Android.Runtime.JniHandleOwnership;
using LayoutInflater = global::Android.Views.LayoutInflater;
using Lifecycle = global::AndroidX.Lifecycle.Lifecycle;
using MainQueue = global::Android.OS.MainQueue;
using MenuInflater = global::Android.Views.MenuInflater;
using Object = global::Java.Lang.Object;
using Resources = global::Android.Content.Res.Resources;
using View = global::Android.Views.View;
using ViewGroup = global::Android.Views.ViewGroup;
using ViewStates = global::Android.Views.ViewStates;

/// <summary>
/// Fragments never receive saved state here. OnCreate, OnCreateView, OnViewCreated and
/// OnActivityCreated always get a null bundle. RetainInstance and the transition properties are
/// stored but never read, and custom animations, reordering and transitions on a transaction are
/// accepted and dropped. Commits run on the main queue in commit order with no check for saved
/// activity state. So Commit never throws after the state is saved, as it does in AndroidX.
/// </summary>
public class Fragment : Object, ILifecycleOwner
{
    internal enum State { Initializing, Created, ViewCreated, Started, Resumed }
    internal State Current;
    internal FragmentManager Manager;
    internal int ContainerId;
    FragmentManager childManager;
    bool hasOptionsMenu;
    readonly int contentLayoutId;
    readonly Lifecycle lifecycle = new();

    public Fragment() { }
    public Fragment(int contentLayoutId) { this.contentLayoutId = contentLayoutId; }
    protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) { }

    public FragmentActivity Activity => Manager?.Host;
    public Context Context => Activity;
    public virtual Bundle Arguments { get; set; }
    public View View { get; internal set; }
    public int Id => ContainerId;
    public string Tag { get; internal set; }
    public Fragment ParentFragment => Manager?.Parent;
    public FragmentManager ParentFragmentManager => Manager ?? throw new global::Java.Lang.IllegalStateException("Fragment " + this + " not associated with a fragment manager.");
    public FragmentManager FragmentManager => Manager;
    /// <summary>
    /// If the fragment is not yet attached, this creates a manager with no host and keeps it for
    /// good, while AndroidX throws IllegalStateException.
    /// </summary>
    public FragmentManager ChildFragmentManager => childManager ??= new FragmentManager(Manager?.Host, this);
    public virtual Lifecycle Lifecycle => lifecycle;
    public Resources Resources => RequireContext().Resources;
    public virtual LayoutInflater LayoutInflater => LayoutInflater.From(RequireContext());
    public bool IsAdded => Manager != null && Manager.Added.Contains(this);
    public bool IsHidden { get; internal set; }
    /// <summary>
    /// Unlike AndroidX, this does not also require the view to be attached to a window.
    /// </summary>
    public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;
    public bool IsResumed => Current == State.Resumed;
    public bool IsRemoving { get; internal set; }
    public bool IsDetached => Manager == null;
    public virtual bool HasOptionsMenu
    {
        get => hasOptionsMenu;
        set { if (hasOptionsMenu == value) return; hasOptionsMenu = value; if (IsAdded && !IsHidden) Activity?.InvalidateOptionsMenu(); }
    }
    public virtual bool MenuVisibility { get; set; } = true;
    public virtual Object EnterTransition { get; set; }
    public virtual Object ExitTransition { get; set; }
    public virtual Object ReturnTransition { get; set; }
    public virtual Object ReenterTransition { get; set; }
    public virtual bool RetainInstance { get; set; }

    public FragmentActivity RequireActivity() => Activity ?? throw new global::Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
    public Context RequireContext() => Context ?? throw new global::Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");
    public View RequireView() => View ?? throw new global::Java.Lang.IllegalStateException("Fragment " + this + " did not return a View from onCreateView() or this was called before onCreateView().");
    public Bundle RequireArguments() => Arguments ?? throw new global::Java.Lang.IllegalStateException("Fragment " + this + " does not have any arguments.");
    public Fragment RequireParentFragment() => ParentFragment ?? throw new global::Java.Lang.IllegalStateException("Fragment " + this + " is not a child Fragment.");
    public string GetString(int resId) => Resources.GetString(resId);
    public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);
    public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;
    public virtual void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
    public virtual void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityForResult(intent, requestCode);

    public virtual void OnAttach(Context context) { }
    public virtual void OnCreate(Bundle savedInstanceState) { }
    public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
        contentLayoutId != 0 ? inflater.Inflate(contentLayoutId, container, false) : null;
    public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
    public virtual void OnActivityCreated(Bundle savedInstanceState) { }
    public virtual void OnStart() { }
    public virtual void OnResume() { }
    public virtual void OnPause() { }
    public virtual void OnStop() { }
    public virtual void OnDestroyView() { }
    public virtual void OnDestroy() { }
    public virtual void OnDetach() { }
    public virtual void OnHiddenChanged(bool hidden) { }
    public virtual void OnConfigurationChanged(Configuration newConfig) { }
    public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
    public virtual void OnPrepareOptionsMenu(IMenu menu) { }
    public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }

    /// <summary>One lifecycle step up or down; the child fragments follow (after the fragment going up, before it going down).</summary>
    internal void Step(State target)
    {
        if (target > Current)
        {
            switch (Current)
            {
                case State.Initializing:
                    Current = State.Created; lifecycle.CurrentState = Lifecycle.State.Created;
                    OnAttach(Activity); OnCreate(null); break;
                case State.Created:
                    Current = State.ViewCreated; CreateView(); break;
                case State.ViewCreated:
                    Current = State.Started; lifecycle.CurrentState = Lifecycle.State.Started; OnStart(); break;
                case State.Started:
                    Current = State.Resumed; lifecycle.CurrentState = Lifecycle.State.Resumed; OnResume(); break;
            }
            childManager?.Dispatch(Current);
            return;
        }
        childManager?.Dispatch(target);
        switch (Current)
        {
            case State.Resumed: Current = State.Started; lifecycle.CurrentState = Lifecycle.State.Started; OnPause(); break;
            case State.Started: Current = State.ViewCreated; lifecycle.CurrentState = Lifecycle.State.Created; OnStop(); break;
            case State.ViewCreated:
                Current = State.Created;
                OnDestroyView();
                (View?.Parent as ViewGroup)?.RemoveView(View);
                View = null;
                break;
            case State.Created:
                Current = State.Initializing; lifecycle.CurrentState = Lifecycle.State.Destroyed;
                OnDestroy(); OnDetach(); break;
        }
    }

    private protected virtual void CreateView()
    {
        var container = Manager.FindContainer(ContainerId);
        var view = OnCreateView(LayoutInflater.From(Activity), container, null);
        View = view;
        // Returning here also skips OnActivityCreated when OnCreateView gives null. AndroidX calls
        // OnActivityCreated even for a fragment with no view.
        if (view == null) return;
        container?.AddView(view);
        if (IsHidden) view.Visibility = ViewStates.Gone;
        OnViewCreated(view, null);
        OnActivityCreated(null);
    }

    internal void DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
    {
        if (IsHidden) return;
        if (HasOptionsMenu && MenuVisibility) OnCreateOptionsMenu(menu, inflater);
        childManager?.DispatchCreateOptionsMenu(menu, inflater);
    }
    internal void DispatchPrepareOptionsMenu(IMenu menu)
    {
        if (IsHidden) return;
        if (HasOptionsMenu && MenuVisibility) OnPrepareOptionsMenu(menu);
        childManager?.DispatchPrepareOptionsMenu(menu);
    }
    internal bool DispatchOptionsItemSelected(IMenuItem item) =>
        !IsHidden && (HasOptionsMenu && MenuVisibility && OnOptionsItemSelected(item) || childManager != null && childManager.DispatchOptionsItemSelected(item));
}

public class FragmentManager : Object
{
    internal readonly FragmentActivity Host;
    internal readonly Fragment Parent;
    internal readonly List<Fragment> Added = new();
    readonly List<BackStackRecord> backStack = new();
    readonly List<IOnBackStackChangedListener> listeners = new();
    readonly List<BackStackRecord> pending = new();
    internal Fragment.State MaxState;

    internal FragmentManager(FragmentActivity host, Fragment parent) { Host = host; Parent = parent; MaxState = parent?.Current ?? Fragment.State.Initializing; }

    public event EventHandler BackStackChanged;
    public virtual IList<Fragment> Fragments => Added.ToList();
    public virtual int BackStackEntryCount => backStack.Count;
    public virtual IBackStackEntry GetBackStackEntryAt(int index) => backStack[index];
    public virtual FragmentTransaction BeginTransaction() => new BackStackRecord(this);
    /// <summary>
    /// This and FindFragmentByTag search only added fragments. AndroidX also finds fragments that
    /// were removed but are kept by the back stack.
    /// </summary>
    public virtual Fragment FindFragmentById(int id) => Added.LastOrDefault(f => f.Id == id);
    public virtual Fragment FindFragmentByTag(string tag) => Added.LastOrDefault(f => f.Tag == tag);
    public virtual void AddOnBackStackChangedListener(IOnBackStackChangedListener listener) => listeners.Add(listener);
    public virtual void RemoveOnBackStackChangedListener(IOnBackStackChangedListener listener) => listeners.Remove(listener);
    public virtual bool IsDestroyed => MaxState == Fragment.State.Initializing && (Host?.IsDestroyed ?? false);

    /// <summary>Pops on the main queue.</summary>
    public virtual void PopBackStack() => MainQueue.Post(() => PopBackStackImmediate());
    /// <summary>
    /// Like the overload above, this posts its own message, so ExecutePendingTransactions does not
    /// run a pop that is still waiting. AndroidX queues pops together with transactions and runs
    /// them when pending work is executed.
    /// </summary>
    public virtual void PopBackStack(string name, int flags) => MainQueue.Post(() => PopBackStackImmediate(name, flags));
    public virtual bool PopBackStackImmediate()
    {
        ExecutePendingTransactions();
        if (backStack.Count == 0) return false;
        Pop(backStack.Count - 1);
        return true;
    }
    /// <summary>Pops down to the entry of that name (and it too with flags 1, POP_BACK_STACK_INCLUSIVE); null pops the top.</summary>
    public virtual bool PopBackStackImmediate(string name, int flags)
    {
        ExecutePendingTransactions();
        var index = name == null ? backStack.Count - 1 : backStack.FindLastIndex(r => r.Name == name);
        if (index < 0) return false;
        if ((flags & 1) == 0) index++;
        if (index >= backStack.Count) return false;
        Pop(index);
        return true;
    }
    public const int PopBackStackInclusive = 1;

    void Pop(int downTo)
    {
        while (backStack.Count > downTo)
        {
            var record = backStack[^1];
            backStack.RemoveAt(backStack.Count - 1);
            record.Reverse();
        }
        BackStackChangedNow();
    }

    public virtual bool ExecutePendingTransactions()
    {
        var any = false;
        while (pending.Count > 0)
        {
            var r = pending[0];
            pending.RemoveAt(0);
            Execute(r);
            any = true;
        }
        return any;
    }

    internal void Enqueue(BackStackRecord record)
    {
        pending.Add(record);
        MainQueue.Post(() => { if (pending.Remove(record)) Execute(record); });
    }

    internal void Execute(BackStackRecord record)
    {
        record.Run();
        if (record.AddedToBackStack) { backStack.Add(record); BackStackChangedNow(); }
    }

    void BackStackChangedNow()
    {
        foreach (var l in listeners.ToList()) l.OnBackStackChanged();
        BackStackChanged?.Invoke(this, EventArgs.Empty);
    }

    internal void AddFragment(Fragment fragment, int containerId, string tag)
    {
        // Adding a fragment a second time to this same manager passes silently here, while
        // AndroidX throws "Fragment already added".
        if (fragment.Manager != null && fragment.Manager != this) throw new global::Java.Lang.IllegalStateException("Fragment already added: " + fragment);
        fragment.Manager = this;
        fragment.ContainerId = containerId;
        fragment.Tag = tag ?? fragment.Tag;
        fragment.IsRemoving = false;
        if (!Added.Contains(fragment)) Added.Add(fragment);
        MoveTo(fragment, MaxState);
        if (fragment.HasOptionsMenu) Host?.InvalidateOptionsMenu();
    }

    /// <summary>A removed fragment on the back stack keeps its instance (view destroyed); else it is destroyed.</summary>
    internal void RemoveFragment(Fragment fragment, bool keep)
    {
        if (!Added.Remove(fragment)) return;
        fragment.IsRemoving = true;
        MoveTo(fragment, keep ? Fragment.State.Created : Fragment.State.Initializing);
        if (!keep) fragment.Manager = null;
        if (fragment.HasOptionsMenu) Host?.InvalidateOptionsMenu();
    }

    internal void SetHidden(Fragment fragment, bool hidden)
    {
        if (fragment.IsHidden == hidden) return;
        fragment.IsHidden = hidden;
        if (fragment.View != null) fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
        fragment.OnHiddenChanged(hidden);
        if (fragment.HasOptionsMenu) Host?.InvalidateOptionsMenu();
    }

    static void MoveTo(Fragment fragment, Fragment.State target)
    {
        while (fragment.Current != target) fragment.Step(target);
    }

    /// <summary>The host (activity or parent fragment) reached a state: the added fragments follow it.</summary>
    internal void Dispatch(Fragment.State state)
    {
        MaxState = state;
        var order = state > Fragment.State.Initializing ? Added.ToList() : Added.AsEnumerable().Reverse().ToList();
        foreach (var f in order) MoveTo(f, state);
        if (state == Fragment.State.Initializing) { foreach (var r in backStack.SelectMany(r => r.Removed).Distinct().ToList()) MoveTo(r, state); }
    }

    internal ViewGroup FindContainer(int id)
    {
        if (id == 0) return null;
        var root = Parent != null ? Parent.View : Host?.Window.DecorView;
        return root?.FindViewById(id) as ViewGroup ?? throw new global::Java.Lang.IllegalArgumentException("No view found for id 0x" + id.ToString("x") + " for fragment");
    }

    internal void DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater) { foreach (var f in Added.ToList()) f.DispatchCreateOptionsMenu(menu, inflater); }
    internal void DispatchPrepareOptionsMenu(IMenu menu) { foreach (var f in Added.ToList()) f.DispatchPrepareOptionsMenu(menu); }
    internal bool DispatchOptionsItemSelected(IMenuItem item) => Added.ToList().Any(f => f.DispatchOptionsItemSelected(item));

    public interface IOnBackStackChangedListener : global::Android.Runtime.IJavaObject
    {
        void OnBackStackChanged();
    }
    public interface IBackStackEntry : global::Android.Runtime.IJavaObject
    {
        string Name { get; }
    }
}

public abstract class FragmentTransaction : Object
{
    public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);
    public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
    public abstract FragmentTransaction Add(Fragment fragment, string tag);
    public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
    public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
    public abstract FragmentTransaction Remove(Fragment fragment);
    public abstract FragmentTransaction Hide(Fragment fragment);
    public abstract FragmentTransaction Show(Fragment fragment);
    public abstract FragmentTransaction AddToBackStack(string name);
    public virtual FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
    public virtual FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
    public virtual FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;
    public virtual FragmentTransaction SetTransition(int transit) => this;
    /// <summary>Runs on the main queue.</summary>
    public abstract int Commit();
    public abstract int CommitAllowingStateLoss();
    public abstract void CommitNow();
    public abstract void CommitNowAllowingStateLoss();
}

sealed class BackStackRecord : FragmentTransaction, FragmentManager.IBackStackEntry
{
    enum Op { Add, Replace, Remove, Hide, Show }
    readonly FragmentManager manager;
    readonly List<(Op Op, Fragment Fragment, int Container, string Tag)> ops = new();
    readonly List<(Fragment Fragment, int Container)> removed = new();
    bool committed;
    public BackStackRecord(FragmentManager manager) { this.manager = manager; }
    public string Name { get; private set; }
    public bool AddedToBackStack { get; private set; }
    public IEnumerable<Fragment> Removed => removed.Select(r => r.Fragment);

    FragmentTransaction With(Op op, Fragment fragment, int container = 0, string tag = null) { ops.Add((op, fragment, container, tag)); return this; }
    public override FragmentTransaction Add(int containerViewId, Fragment fragment) => With(Op.Add, fragment, containerViewId);
    public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => With(Op.Add, fragment, containerViewId, tag);
    public override FragmentTransaction Add(Fragment fragment, string tag) => With(Op.Add, fragment, 0, tag);
    public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => With(Op.Replace, fragment, containerViewId);
    public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(Op.Replace, fragment, containerViewId, tag);
    public override FragmentTransaction Remove(Fragment fragment) => With(Op.Remove, fragment);
    public override FragmentTransaction Hide(Fragment fragment) => With(Op.Hide, fragment);
    public override FragmentTransaction Show(Fragment fragment) => With(Op.Show, fragment);
    public override FragmentTransaction AddToBackStack(string name) { AddedToBackStack = true; Name = name; return this; }
    void Seal() { if (committed) throw new global::Java.Lang.IllegalStateException("commit already called"); committed = true; }
    /// <summary>
    /// Always returns 0. AndroidX returns the back stack entry index when AddToBackStack was
    /// called, and a negative number otherwise.
    /// </summary>
    public override int Commit() { Seal(); manager.Enqueue(this); return 0; }
    public override int CommitAllowingStateLoss() => Commit();
    public override void CommitNow()
    {
        if (AddedToBackStack) throw new global::Java.Lang.IllegalStateException("This transaction is already being added to the back stack");
        Seal();
        manager.Execute(this);
    }
    public override void CommitNowAllowingStateLoss() => CommitNow();

    internal void Run()
    {
        foreach (var (op, fragment, container, tag) in ops)
        {
            switch (op)
            {
                case Op.Replace:
                    foreach (var old in manager.Added.Where(f => f.Id == container && f != fragment).ToList())
                    {
                        removed.Add((old, old.ContainerId));
                        manager.RemoveFragment(old, AddedToBackStack);
                    }
                    manager.AddFragment(fragment, container, tag);
                    break;
                case Op.Add: manager.AddFragment(fragment, container, tag); break;
                case Op.Remove: removed.Add((fragment, fragment.ContainerId)); manager.RemoveFragment(fragment, AddedToBackStack); break;
                case Op.Hide: manager.SetHidden(fragment, true); break;
                case Op.Show: manager.SetHidden(fragment, false); break;
            }
        }
    }

    /// <summary>Undoes the transaction when it is popped: added fragments go, removed ones come back.</summary>
    internal void Reverse()
    {
        foreach (var (op, fragment, _, _) in Enumerable.Reverse(ops))
        {
            switch (op)
            {
                case Op.Add or Op.Replace: manager.RemoveFragment(fragment, false); break;
                case Op.Hide: manager.SetHidden(fragment, false); break;
                case Op.Show: manager.SetHidden(fragment, true); break;
            }
        }
        foreach (var (fragment, container) in Enumerable.Reverse(removed)) manager.AddFragment(fragment, container, fragment.Tag);
    }
}

/// <summary>An activity that hosts fragments: its SupportFragmentManager follows its lifecycle.</summary>
public class FragmentActivity : global::AndroidX.Activity.ComponentActivity
{
    public FragmentActivity() { SupportFragmentManager = new FragmentManager(this, null); }
    public FragmentManager SupportFragmentManager { get; }
    internal override void Dispatch(ActivityThread.Lifecycle state)
    {
        base.Dispatch(state);
        SupportFragmentManager.Dispatch(state switch
        {
            ActivityThread.Lifecycle.Created => Fragment.State.Created,
            ActivityThread.Lifecycle.Started or ActivityThread.Lifecycle.Paused => Fragment.State.Started,
            ActivityThread.Lifecycle.Resumed => Fragment.State.Resumed,
            ActivityThread.Lifecycle.Stopped => Fragment.State.ViewCreated,
            _ => Fragment.State.Initializing,
        });
    }
    internal override void FallbackOnBackPressed() { if (!SupportFragmentManager.PopBackStackImmediate()) base.FallbackOnBackPressed(); }
    internal override void DispatchFragmentsCreateOptionsMenu(IMenu menu) => SupportFragmentManager.DispatchCreateOptionsMenu(menu, MenuInflater);
    internal override void DispatchFragmentsPrepareOptionsMenu(IMenu menu) => SupportFragmentManager.DispatchPrepareOptionsMenu(menu);
    internal override bool DispatchFragmentsOptionsItemSelected(IMenuItem item) => SupportFragmentManager.DispatchOptionsItemSelected(item);
}

/// <summary>A fragment shown as a dialog: the dialog is made before the view, shown on start and dismissed with the fragment.</summary>
public class DialogFragment : Fragment, global::Android.Content.IDialogInterfaceOnCancelListener, global::Android.Content.IDialogInterfaceOnDismissListener
{
    bool dismissed;
    public DialogFragment() { }
    protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    public Dialog Dialog { get; private set; }
    public virtual int Theme => 0;
    /// <summary>
    /// Read only when the dialog is made, so a later change does not reach a dialog already shown.
    /// AndroidX's setCancelable also updates the existing dialog.
    /// </summary>
    public virtual bool Cancelable { get; set; } = true;
    public virtual bool ShowsDialog { get; set; } = true;
    public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);
    public virtual void Show(FragmentManager manager, string tag) { dismissed = false; manager.BeginTransaction().Add(this, tag).Commit(); }
    public virtual void ShowNow(FragmentManager manager, string tag) { dismissed = false; manager.BeginTransaction().Add(this, tag).CommitNow(); }
    public virtual void Dismiss() => DismissInternal();
    public virtual void DismissAllowingStateLoss() => DismissInternal();
    void DismissInternal()
    {
        if (dismissed) return;
        dismissed = true;
        Dialog?.Dismiss();
        if (Manager != null) Manager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
    }
    public virtual void OnCancel(IDialogInterface dialog) { }
    public virtual void OnDismiss(IDialogInterface dialog) { if (!dismissed) DismissInternal(); }
    public override LayoutInflater LayoutInflater => Dialog?.LayoutInflater ?? base.LayoutInflater;
    private protected override void CreateView()
    {
        if (!ShowsDialog) { base.CreateView(); return; }
        Dialog = OnCreateDialog(null);
        Dialog.SetCancelable(Cancelable);
        Dialog.SetOnCancelListener(this);
        Dialog.SetOnDismissListener(this);
        var view = OnCreateView(Dialog.LayoutInflater, null, null);
        View = view;
        if (view != null) { Dialog.SetContentView(view); OnViewCreated(view, null); }
        OnActivityCreated(null);
    }
    public override void OnStart() { base.OnStart(); Dialog?.Show(); }
    public override void OnStop() { base.OnStop(); Dialog?.Hide(); }
    public override void OnDestroyView()
    {
        base.OnDestroyView();
        if (Dialog == null) return;
        dismissed = true;
        Dialog.Dismiss();
        Dialog = null;
    }
}
