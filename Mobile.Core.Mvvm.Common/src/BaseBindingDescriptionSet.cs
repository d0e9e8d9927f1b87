using Mobile.Core.Mvvm.Common.Bindings.Extensions.Base;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Mobile.Core.Mvvm.Common.Bindings.Base;

/// <summary>
/// Base implementation of binding description set
/// </summary>
/// <typeparam name="TOwningTarget"></typeparam>
/// <typeparam name="TSource"></typeparam>
public abstract class BaseBindingDescriptionSet<TOwningTarget, TSource>
    : IDisposable, IBindingDescriptionSet<TSource>
    where TOwningTarget : class, IBindingContextOwner
{
    /// <summary>
    /// Init base binding description set
    /// </summary>
    /// <param name="bindingContextOwner"></param>
    public BaseBindingDescriptionSet(TOwningTarget bindingContextOwner)
    {
        BindingContextOwner = bindingContextOwner;
    }
    
    /// <summary>
    /// Add all bindings
    /// </summary>
    /// <returns></returns>
    public abstract BaseBindingDescription<TOwningTarget, TSource> Bind();
    
    /// <summary>
    /// All bindings for child target view
    /// </summary>
    /// <param name="childTarget"></param>
    /// <typeparam name="TChildTarget"></typeparam>
    /// <returns></returns>
    public abstract BaseBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
        where TChildTarget : class;

    private readonly List<BaseBindingDescription> appliedBindings = [];
    /// <summary>
    /// Resolved lazily, so the container is queried only when the first binding failure is logged.
    /// </summary>
    private readonly Lazy<ILogger> logger = new (() => 
        TinyIoCContainer.Current.Resolve<ILogger>());

    /// <summary>
    /// Owner of View against which bindings should be applied
    /// </summary>
    protected TOwningTarget BindingContextOwner { get; }

    public virtual void Apply()
    {
        // Bindings are applied in the order they were added; an exception from one is logged and
        // the remaining bindings still run.
        foreach (var binding in appliedBindings)
        {
            try
            {
                binding.Apply();
            }
            catch (Exception ex)
            {
                logger.Value.Error(ex);
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// Dispose resources
    /// </summary>
    /// <param name="disposing"></param>
    protected virtual void Dispose(bool disposing)
    {
        // Bindings are disposed only on explicit disposal; a call with false releases nothing.
        if (disposing)
        {
            foreach (var binding in appliedBindings)
            {
                binding.Dispose();
            }
        }
    }

    /// <summary>
    /// Push binding description to appliedBinding list
    /// </summary>
    /// <param name="bindingDescription"></param>
    protected void AddBindingDescription(BaseBindingDescription bindingDescription)
    {
        // Duplicates are not filtered, so a description added twice is applied and disposed twice.
        appliedBindings.Add(bindingDescription);
    }
}
