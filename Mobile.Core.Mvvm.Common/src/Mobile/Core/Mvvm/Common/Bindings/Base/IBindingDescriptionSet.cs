namespace Mobile.Core.Mvvm.Common.Bindings.Base;

// Lets a description hand a chained Bind(...) back to the set that made it.
public interface IBindingDescriptionSet<TSource>
{
    BaseBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
        where TChildTarget : class;
}
