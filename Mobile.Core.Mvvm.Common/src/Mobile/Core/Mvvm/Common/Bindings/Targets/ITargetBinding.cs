namespace Mobile.Core.Mvvm.Common.Bindings.Targets;

// A custom target binding made by the target bindings factory: the target is set once, the value on every source change.
public interface ITargetBinding : IDisposable
{
    void SetTarget(object target);

    void SetValue(object value);
}
