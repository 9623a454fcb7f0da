// Stand-in for the host program's service provider: one process-wide list of the services the host registers.
using System.Collections.Generic;
using torneTec.Common.ServiceProviderInterfaces;

namespace torneTec.Common.ServiceProviderInterfaces
{
    /// <summary>One registered service.</summary>
    public interface ISpService
    {
        /// <summary>Gets the service object.</summary>
        object Service { get; }
    }

    /// <summary>The registered services.</summary>
    public interface ISpServices
    {
        /// <summary>Gets the number of services.</summary>
        int Count { get; }
        /// <summary>Gets the service at an index.</summary>
        ISpService Item(int index);
    }

    /// <summary>A provider of services.</summary>
    public interface ISpServiceProvider
    {
        /// <summary>Gets the registered services.</summary>
        ISpServices Services { get; }
    }
}

namespace torneTec.Common.ServiceProvider
{
    /// <summary>The service provider.</summary>
    public interface ServiceProvider : ISpServiceProvider
    {
    }

    /// <summary>A view of the process-wide service list.</summary>
    public class ServiceProviderClass : ServiceProvider, ISpServices
    {
        private static readonly List<object> registry = new List<object>();

        /// <summary>Gets the registered services.</summary>
        public ISpServices Services => this;

        int ISpServices.Count => registry.Count;

        ISpService ISpServices.Item(int index) => new Entry(registry[index]);

        /// <summary>Host side: registers a service.</summary>
        public static void Register(object service)
        {
            registry.Add(service);
        }

        /// <summary>Host side: removes every service.</summary>
        public static void Clear()
        {
            registry.Clear();
        }

        /// <summary>One entry of the list.</summary>
        private class Entry : ISpService
        {
            public Entry(object service)
            {
                Service = service;
            }

            public object Service { get; }
        }
    }
}
