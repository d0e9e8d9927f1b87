/*
 * Describes and runs one data binding between a view-side target and a path on an owner's binding
 * context. Fluent calls record the target path, source path, mode, converter, fallback and null
 * default. Apply then resolves the target and pushes the current source value; unless the mode is
 * OneTime, it also subscribes to every notifying object along the source path. A change there
 * rebuilds the subscriptions and pushes again. For TwoWay on a plain property, target change
 * events write back through UpdateSource, and the updating flag set by Guarded keeps a write in
 * one direction from echoing back.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using GalaSoft.MvvmLight.Helpers;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Common.Bindings.Constants;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Mobile.Core.Mvvm.Common.Bindings.Extensions.Base;
using Mobile.Core.Mvvm.Common.Bindings.Services;
using Mobile.Core.Mvvm.Common.Bindings.Targets;
using Mobile.Core.Mvvm.Common.Exceptions;
using Mobile.Core.Mvvm.Common.Extensions;
using TinyIoC;

namespace Mobile.Core.Mvvm.Common.Bindings.Base;

// One binding: a target path (a property, or a binding name from the factory) fed from a path on the owner's binding context.
public class BaseBindingDescription<TTarget, TSource> : BaseBindingDescription
    where TTarget : class
{
    private readonly IBindingDescriptionSet<TSource> set;
    private readonly IBindingContextOwner owner;
    private readonly TTarget target;
    /// <summary>
    /// Weak subscriptions to the objects on the source path, rebuilt whenever the path changes.
    /// </summary>
    private readonly List<IDisposable> sourceSubscriptions = [];
    /// <summary>
    /// Names of the watched path properties, pooled across all watched objects.
    /// </summary>
    private readonly HashSet<string> observedSourceNames = [];
    private string targetPath;
    /// <summary>
    /// Split on the path separator: for example, a path of User and Name gives [User, Name]. An
    /// empty path leaves this empty, so the value read is the binding context itself.
    /// </summary>
    private string[] sourceNames = [];
    private BindingMode mode = BindingMode.Default;
    private IBindingConverter converter;
    private object converterParameter;
    private bool hasFallback;
    private object fallback;
    private bool hasDefaultWhenNull;
    private object defaultWhenNull;
    private object targetOwner;
    private PropertyInfo targetProperty;
    /// <summary>
    /// After ResolveTarget, exactly one of targetBinding and targetProperty is set: the binding
    /// when the factory knows the last name, the property otherwise.
    /// </summary>
    private ITargetBinding targetBinding;
    private IDisposable targetSubscription;
    /// <summary>
    /// True while Guarded runs an update; UpdateSource does nothing meanwhile.
    /// </summary>
    private bool updating;

    public BaseBindingDescription(IBindingDescriptionSet<TSource> set, IBindingContextOwner owner, TTarget target)
    {
        this.set = set;
        this.owner = owner;
        this.target = target;
    }

    public BaseBindingDescription<TTarget, TSource> For<TTargetProperty>(Expression<Func<TTarget, TTargetProperty>> targetPropertyPath)
    {
        targetPath = GetPropertyNameFromExpression(targetPropertyPath);
        return this;
    }

    public BaseBindingDescription<TTarget, TSource> To<TSourceProperty>(Expression<Func<TSource, TSourceProperty>> sourcePropertyPath)
    {
        var path = GetPropertyNameFromExpression(sourcePropertyPath);
        sourceNames = path.Length == 0 ? [] : path.Split(BindingConstants.PathSeparator);
        return this;
    }

    public BaseBindingDescription<TTarget, TSource> OneWay() => WithMode(BindingMode.OneWay);

    public BaseBindingDescription<TTarget, TSource> TwoWay() => WithMode(BindingMode.TwoWay);

    public BaseBindingDescription<TTarget, TSource> OneTime() => WithMode(BindingMode.OneTime);

    public BaseBindingDescription<TTarget, TSource> WithConversion<TConverter>()
        where TConverter : IBindingConverter, new() => WithConversion(new TConverter());

    public BaseBindingDescription<TTarget, TSource> WithConversion(IBindingConverter bindingConverter, object parameter = null)
    {
        converter = bindingConverter;
        converterParameter = parameter;
        return this;
    }

    // Pushed to the target as it is when the source path cannot be read (a null on the way).
    public BaseBindingDescription<TTarget, TSource> WithFallback(object value)
    {
        hasFallback = true;
        fallback = value;
        return this;
    }

    // Used in place of a null source value, before conversion.
    public BaseBindingDescription<TTarget, TSource> DefaultWhenNull(object value)
    {
        hasDefaultWhenNull = true;
        defaultWhenNull = value;
        return this;
    }

    public BaseBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
        where TChildTarget : class => set.Bind(childTarget);

    public override void Apply()
    {
        // The target has to be resolved before the first push, which uses targetBinding or
        // targetProperty.
        ResolveTarget();
        UpdateTarget();
        // Default is handled here like OneWay: the source is watched, and the target is not.
        if (mode != BindingMode.OneTime)
        {
            ObserveSource();
        }

        // Target bindings from the factory never write back; only a plain property is watched.
        if (mode == BindingMode.TwoWay && targetBinding == null)
        {
            targetSubscription = SubscribeToTargetChanges(targetOwner, targetProperty.Name);
        }
    }

    // Posts a target update; the platform half runs it on the UI thread.
    protected virtual void RunOnTargetThread(Action action) => action();

    // Watches the target property for TwoWay: INotifyPropertyChanged, else an event named <Property>Changed or <Property>Change;
    // a target with neither is only written to (null).
    protected virtual IDisposable SubscribeToTargetChanges(object owningObject, string propertyName)
    {
        if (owningObject is INotifyPropertyChanged notifier)
        {
            return notifier.WeakSubscribe<INotifyPropertyChanged, EventArgs>(nameof(INotifyPropertyChanged.PropertyChanged), OnTargetChanged);
        }

        var eventName = BindingConstants.TargetChangedEventSuffixes.Select(suffix => propertyName + suffix)
                            .FirstOrDefault(name => owningObject.GetType().GetEvent(name) != null);
        return eventName == null ? null : owningObject.WeakSubscribe<object, EventArgs>(eventName, OnTargetChanged);
    }

    protected void OnTargetChanged(object sender, EventArgs e)
    {
        // A notifying target reports all of its properties, so only this one, or an unnamed
        // all-changed event, is passed on.
        if (e is PropertyChangedEventArgs args && !string.IsNullOrEmpty(args.PropertyName) && args.PropertyName != targetProperty.Name)
        {
            return;
        }

        UpdateSource();
    }

    private void ResolveTarget()
    {
        // Example: the path Layer.Opacity walks to target.Layer and then binds Opacity on that
        // object; a null on the way throws.
        var names = (targetPath ?? throw new BindingException("A binding has no target path")).Split(BindingConstants.PathSeparator);
        targetOwner = target;
        foreach (var name in names.SkipLast(1))
        {
            targetOwner = targetOwner.GetBindableProperty(name).GetValue(targetOwner)
                          ?? throw new BindingException($"{targetPath}: {name} is null");
        }

        var factory = TinyIoCContainer.Current.Resolve<BaseTargetBindingsFactory>();
        // The factory is asked with the owner's runtime type and the last name.
        if (factory.TryCreate(targetOwner.GetType(), names[^1], out targetBinding))
        {
            targetBinding.SetTarget(targetOwner);
        }
        else
        {
            targetProperty = targetOwner.GetBindableProperty(names[^1]);
        }
    }

    // Walks the source path; false when a null on the way leaves the last property unreadable.
    private bool TryReadSource(out object value, out object leafOwner)
    {
        leafOwner = null;
        // Example: for path A.B with A null, leafOwner becomes the context, value becomes null,
        // and the next step returns false. With an empty path the context itself is read, and
        // leafOwner stays null.
        value = owner.BindingContext;
        foreach (var name in sourceNames)
        {
            if (value == null)
            {
                return false;
            }

            leafOwner = value;
            value = value.GetBindableProperty(name).GetValue(value);
        }

        return true;
    }

    private void UpdateTarget()
    {
        // A failed read with a fallback pushes the fallback raw, with no null default or
        // conversion. A failed read without a fallback goes on as a null value.
        if (!TryReadSource(out var value, out _) && hasFallback)
        {
            value = fallback;
        }
        else
        {
            if (value == null && hasDefaultWhenNull)
            {
                value = defaultWhenNull;
            }

            if (converter != null)
            {
                value = converter.Convert(value, converterParameter);
            }
        }

        // The value is computed on the calling thread, and only the write is posted.
        RunOnTargetThread(() => Guarded(() =>
        {
            if (targetBinding != null)
            {
                targetBinding.SetValue(value);
                return;
            }

            var coerced = value.CoerceTo(targetProperty.PropertyType);
            // An equal value is not written again, so the target's setter does not run when
            // nothing changed.
            if (!Equals(targetProperty.GetValue(targetOwner), coerced))
            {
                targetProperty.SetValue(targetOwner, coerced);
            }
        }));
    }

    private void UpdateSource()
    {
        // Skips writes caused by our own target update, an empty path with no property to set, and
        // a path broken by a null.
        if (updating || sourceNames.Length == 0 || !TryReadSource(out _, out var leafOwner))
        {
            return;
        }

        // Only reached for TwoWay on a plain property, so targetProperty is set here.
        var value = targetProperty.GetValue(targetOwner);
        if (converter != null)
        {
            value = converter.ConvertBack(value, converterParameter);
        }

        var property = leafOwner.GetBindableProperty(sourceNames[^1]);
        // When the target update triggered by this write runs synchronously, any target change
        // event it raises finds updating set and is ignored.
        Guarded(() => property.SetValue(leafOwner, value.CoerceTo(property.PropertyType)));
    }

    // Changes made here do not flow back the other way.
    private void Guarded(Action action)
    {
        // The previous flag is restored, not cleared, so nested guarded calls keep it set until
        // the outermost call ends.
        var wasUpdating = updating;
        updating = true;
        try
        {
            action();
        }
        finally
        {
            updating = wasUpdating;
        }
    }

    // Watches every object on the source path that notifies; a change of any of them re-reads the path.
    private void ObserveSource()
    {
        // Example: the path User.Name watches the context for User and the User object for Name;
        // the leaf value itself is not watched. A null stops the walk, and a later change on its
        // parent rebuilds the subscriptions.
        object value = owner.BindingContext;
        foreach (var name in sourceNames)
        {
            if (value == null)
            {
                return;
            }

            if (value is INotifyPropertyChanged notifier)
            {
                observedSourceNames.Add(name);
                sourceSubscriptions.Add(notifier.WeakSubscribe<INotifyPropertyChanged, PropertyChangedEventArgs>(
                    nameof(INotifyPropertyChanged.PropertyChanged), OnSourceChanged));
            }

            value = value.GetBindableProperty(name).GetValue(value);
        }
    }

    private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
    {
        // Any watched name from any watched object counts, and an empty name means everything
        // changed.
        if (!string.IsNullOrEmpty(e.PropertyName) && !observedSourceNames.Contains(e.PropertyName))
        {
            return;
        }

        // Rebuilt because a changed step may now hold a different object, whose events have to be
        // watched instead.
        DisposeSourceSubscriptions();
        ObserveSource();
        UpdateTarget();
    }

    private void DisposeSourceSubscriptions()
    {
        sourceSubscriptions.ForEach(subscription => subscription.Dispose());
        sourceSubscriptions.Clear();
        observedSourceNames.Clear();
    }

    private BaseBindingDescription<TTarget, TSource> WithMode(BindingMode bindingMode)
    {
        mode = bindingMode;
        return this;
    }

    protected override void Dispose(bool isDisposing)
    {
        if (isDisposing)
        {
            DisposeSourceSubscriptions();
            targetSubscription?.Dispose();
            targetBinding?.Dispose();
        }

        base.Dispose(isDisposing);
    }
}
