using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Common.Bindings.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings
{
    /// <summary>
    /// Binding set of a fragment, dialog or item holder: each Bind makes an Android binding
    /// description against the owner's binding context.
    /// </summary>
    public class BindingDescriptionSet<TOwningTarget, TSource> : BaseBindingDescriptionSet<TOwningTarget, TSource>
        where TOwningTarget : class, IBindingContextOwner
    {
        public BindingDescriptionSet(TOwningTarget bindingContextOwner) : base(bindingContextOwner)
        {
        }

        public override BaseBindingDescription<TOwningTarget, TSource> Bind()
        {
            return Bind(BindingContextOwner);
        }

        public override BaseBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
        {
            var description = new AndroidBindingDescription<TChildTarget, TSource>(this, BindingContextOwner, childTarget);
            AddBindingDescription(description);
            return description;
        }
    }
}
