using Mobile.Core.Mvvm.Common.Bindings.Targets;

namespace Mobile.Core.Mvvm.Common.Bindings.Services;

// Target type + binding name -> a fresh custom target binding. Descriptions resolve the factory from TinyIoC.
public class BaseTargetBindingsFactory
{
    private readonly Dictionary<(Type, string), Func<ITargetBinding>> factories = new();

    public BaseTargetBindingsFactory()
    {
        RegisterDefaultImplementations();
    }

    public virtual void RegisterDefaultImplementations()
    {
    }

    protected void Register<TTarget, TBinding>(string name, Func<TBinding> factory)
        where TBinding : ITargetBinding
    {
        factories[(typeof(TTarget), name)] = () => factory();
    }

    // Looks along the target's class chain first, then at its interfaces.
    public bool TryCreate(Type targetType, string name, out ITargetBinding binding)
    {
        var types = new List<Type>();
        for (var type = targetType; type != null; type = type.BaseType)
        {
            types.Add(type);
        }

        foreach (var type in types.Concat(targetType.GetInterfaces()))
        {
            if (factories.TryGetValue((type, name), out var create))
            {
                binding = create();
                return true;
            }
        }

        binding = null;
        return false;
    }
}
