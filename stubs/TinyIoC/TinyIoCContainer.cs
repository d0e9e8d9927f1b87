// Stand-in for the TinyIoC container: registration, singletons, constructor injection and [Inject] property injection.
using System.Reflection;

namespace TinyIoC
{
    /// <summary>
    /// Maps each registered type to its options: a type with no registration is built fresh, a
    /// multi-instance one is built on each resolve, and a singleton is built once and cached.
    /// Construction tries public constructors from the most parameters down and resolves each
    /// argument recursively, while a per-thread set stops cycles.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class InjectAttribute : Attribute
    {
    }

    public sealed class RegisterOptions
    {
        internal Type Implementation;
        internal bool Singleton;
        internal object Instance;

        public RegisterOptions AsSingleton()
        {
            Singleton = true;
            return this;
        }
    }

    public sealed class TinyIoCContainer
    {
        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        private readonly Dictionary<Type, RegisterOptions> _registrations = new Dictionary<Type, RegisterOptions>();

        [ThreadStatic]
        private static HashSet<Type> _constructing;

        public RegisterOptions Register<TRegister>() where TRegister : class => Register(typeof(TRegister), typeof(TRegister));

        public RegisterOptions Register<TRegister, TImplementation>() where TRegister : class where TImplementation : class, TRegister
            => Register(typeof(TRegister), typeof(TImplementation));

        public RegisterOptions Register<TRegister>(TRegister instance) where TRegister : class
        {
            var options = Register(typeof(TRegister), instance.GetType()).AsSingleton();
            options.Instance = instance;
            return options;
        }

        private RegisterOptions Register(Type type, Type implementation)
        {
            // Without AsSingleton this stub builds a new instance on every resolve, unlike
            // TinyIoC, where a registration is a singleton by default.
            var options = new RegisterOptions { Implementation = implementation };
            lock (_registrations)
                _registrations[type] = options;
            return options;
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        /// <summary>Fills the null public [Inject] properties (static ones too) that can be built; an interface or abstract type without registration stays null.</summary>
        public void BuildUp(object input)
        {
            foreach (var property in input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                if (!property.CanWrite || !property.CanRead || !property.IsDefined(typeof(InjectAttribute), true))
                    continue;
                var target = property.GetMethod.IsStatic ? null : input;
                if (property.GetValue(target) != null
                    || (!IsRegistered(property.PropertyType) && (property.PropertyType.IsInterface || property.PropertyType.IsAbstract)))
                    continue;
                try
                {
                    property.SetValue(target, Resolve(property.PropertyType));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        private bool IsRegistered(Type type)
        {
            lock (_registrations)
                return _registrations.ContainsKey(type);
        }

        private object Resolve(Type type)
        {
            RegisterOptions options;
            lock (_registrations)
                _registrations.TryGetValue(type, out options);
            if (options == null)
                return Construct(type);
            if (!options.Singleton)
                return Construct(options.Implementation);
            lock (options)
                return options.Instance ??= Construct(options.Implementation);
        }

        private object Construct(Type type)
        {
            if (type.IsAbstract || type.IsInterface || type.IsValueType || type == typeof(string))
                throw new InvalidOperationException($"Unable to resolve type: {type.FullName}");
            _constructing ??= new HashSet<Type>();
            if (!_constructing.Add(type))
                throw new InvalidOperationException($"Circular dependency on type: {type.FullName}");
            try
            {
                return ConstructWithConstructor(type);
            }
            finally
            {
                _constructing.Remove(type);
            }
        }

        private object ConstructWithConstructor(Type type)
        {
            Exception failure = null;
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                try
                {
                    var arguments = constructor.GetParameters()
                        .Select(p => p.HasDefaultValue && !IsRegistered(p.ParameterType) ? p.DefaultValue : Resolve(p.ParameterType))
                        .ToArray();
                    return constructor.Invoke(arguments);
                }
                catch (InvalidOperationException e)
                {
                    failure = e;
                }
            }
            throw new InvalidOperationException($"Unable to resolve type: {type.FullName}", failure);
        }
    }
}
