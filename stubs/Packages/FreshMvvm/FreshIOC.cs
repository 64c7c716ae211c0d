// Stand-in for FreshMvvm's FreshIOC: a small container of shared services; unregistered classes are built from them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FreshMvvm
{
    public class FreshIOC
    {
        public static FreshIOC Container { get; } = new FreshIOC();

        readonly Dictionary<(Type, string), Func<object>> entries = new Dictionary<(Type, string), Func<object>>();

        public void Register<T>(T instance, string name = null)
        {
            entries[(typeof(T), name)] = () => instance;
        }

        public void Register<TInterface, TImpl>() where TImpl : class, TInterface
        {
            var instance = new Lazy<object>(() => Build(typeof(TImpl)));
            entries[(typeof(TInterface), null)] = () => instance.Value;
        }

        public T Resolve<T>(string name = null)
        {
            return (T)Resolve(typeof(T), name);
        }

        internal object Resolve(Type type, string name = null)
        {
            return entries.TryGetValue((type, name), out var get) ? get() : Build(type);
        }

        object Build(Type type)
        {
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                // Here every parameter type must be registered without a name, else
                // InvalidOperationException; TinyIoC, under FreshIOC, also builds unregistered
                // concrete parameters and throws TinyIoCResolutionException.
                if (parameters.All(p => entries.ContainsKey((p.ParameterType, null))))
                {
                    var args = parameters.Select(p => Resolve(p.ParameterType)).ToArray();
                    return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
                }
            }
            throw new InvalidOperationException("Cannot resolve " + type.FullName);
        }
    }
}
