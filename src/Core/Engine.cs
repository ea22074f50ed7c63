using System;
using System.Collections.Generic;

namespace SolmeTix
{
    /// <summary>
    /// A unit of start-up registrations; Bootstrapper runs the modules in order.
    /// </summary>
    public abstract class Module
    {
        public abstract void RegisterServices(ICompositionBatch batch);
    }

    public interface ICompositionBatch
    {
        /// <summary>Registers the factory of a service; a later registration replaces an earlier one.</summary>
        void Replace<T>(Func<T> factory);

        /// <summary>Registers a binder factory; each bind makes a new binder from it.</summary>
        void RegisterController(Func<IBindingController> factory);
    }

    public class BootstrapperRunner
    {
        /// <summary>
        /// Runs the modules in order and makes what they registered the process-wide composition,
        /// replacing the one of an earlier run.
        /// </summary>
        public void Run(Module[] modules)
        {
            var batch = new CompositionBatch();
            foreach (var module in modules)
                module.RegisterServices(batch);

            ServiceRegistry.Reset(batch.Services);
            FrameBinder.Controllers = batch.Controllers;
        }

        private class CompositionBatch : ICompositionBatch
        {
            public readonly Dictionary<Type, Func<object>> Services = new Dictionary<Type, Func<object>>();
            public readonly List<Func<IBindingController>> Controllers = new List<Func<IBindingController>>();

            public void Replace<T>(Func<T> factory)
            {
                Services[typeof(T)] = () => factory();
            }

            public void RegisterController(Func<IBindingController> factory)
            {
                Controllers.Add(factory);
            }
        }
    }

    internal static class ServiceRegistry
    {
        private static Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();

        public static void Reset(Dictionary<Type, Func<object>> factories)
        {
            var services = new Dictionary<Type, Lazy<object>>();
            foreach (var pair in factories)
                services[pair.Key] = new Lazy<object>(pair.Value);
            _services = services;
        }

        public static object Get(Type type)
        {
            if (!_services.TryGetValue(type, out var service))
                throw new InvalidOperationException($"Service {type.Name} is not registered");
            return service.Value;
        }
    }

    /// <summary>
    /// Gives the registered service, one instance per service, made from its factory on first use.
    /// </summary>
    public static class Service<T>
    {
        public static T GetInstance()
        {
            return (T)ServiceRegistry.Get(typeof(T));
        }
    }
}
