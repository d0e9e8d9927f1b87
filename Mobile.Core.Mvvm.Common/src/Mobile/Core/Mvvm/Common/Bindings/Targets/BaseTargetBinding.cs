/*
 * Base for one-way bindings that push a view model value onto a view. SetTarget casts and stores
 * the view and SetValue coerces the value to TValue, and each then calls its hook so subclasses
 * can apply it. A target that is not a TTarget fails the cast.
 */
using Mobile.Core.Mvvm.Common.Bindings.Extensions.Base;

namespace Mobile.Core.Mvvm.Common.Bindings.Targets;

public abstract class BaseTargetBinding<TTarget, TValue> : ITargetBinding
    where TTarget : class
{
    protected TTarget Target { get; private set; }

    protected TValue Value { get; private set; }

    public void SetTarget(object target)
    {
        Target = (TTarget)target;
        OnSetTarget();
    }

    public void SetValue(object value)
    {
        Value = (TValue)value.CoerceTo(typeof(TValue));
        OnSetValue();
    }

    protected virtual void OnSetTarget()
    {
    }

    protected virtual void OnSetValue()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool isDisposing)
    {
    }
}
