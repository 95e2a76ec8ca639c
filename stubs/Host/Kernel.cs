// Stand-in for the host's kernel (ArchitectureLayer): elements registered by id, internal services and events.
using System;
using System.Collections.Generic;

namespace ArchitectureLayer
{
    /// <summary>
    /// The kernel of a domain.
    /// </summary>
    public class Kernel
    {
        /// <summary>
        /// Creates the kernel of the given domain.
        /// </summary>
        public Kernel(string domainId)
        {
            DomainId = domainId;
        }

        /// <summary>
        /// Id of the domain.
        /// </summary>
        public string DomainId { get; }

        /// <summary>
        /// Elements registered by id.
        /// </summary>
        public ElementsProvider ElementsProvider { get; } = new ElementsProvider();

        /// <summary>
        /// Internal services and events.
        /// </summary>
        public ServicesManager ServicesManager { get; } = new ServicesManager();
    }

    /// <summary>
    /// Elements registered by id.
    /// </summary>
    public class ElementsProvider
    {
        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();

        /// <summary>
        /// Registers an element under the given id.
        /// </summary>
        public void Register(string id, object element)
        {
            elements[id] = element;
        }

        /// <summary>
        /// Element registered under the given id, null if absent or of another type.
        /// </summary>
        public T GetElement<T>(string id) where T : class
        {
            object element;
            return elements.TryGetValue(id, out element) ? element as T : null;
        }
    }

    /// <summary>
    /// Internal services and events.
    /// </summary>
    public class ServicesManager
    {
        private readonly Dictionary<string, Func<object[], object[]>> services = new Dictionary<string, Func<object[], object[]>>();
        private readonly Dictionary<string, Action<string>> subscribers = new Dictionary<string, Action<string>>();

        /// <summary>
        /// Registers an internal service.
        /// </summary>
        public void RegisterInternalService(string id, Func<object[], object[]> service)
        {
            services[id] = service;
        }

        /// <summary>
        /// True when the service is registered.
        /// </summary>
        public bool SynchronousServiceRegistered(string id)
        {
            return services.ContainsKey(id);
        }

        /// <summary>
        /// Runs a registered service; an unregistered one (a user interface service) prints one line and returns null.
        /// </summary>
        public object[] ExecuteInternalService(string id, params object[] arguments)
        {
            Func<object[], object[]> service;
            if (services.TryGetValue(id, out service))
            {
                return service(arguments);
            }
            Console.WriteLine("{0}({1})", id, string.Join(", ", arguments));
            return null;
        }

        /// <summary>
        /// Subscribes to an event.
        /// </summary>
        public void SubscribeEvent(string id, Action<string> handler)
        {
            Action<string> existing;
            subscribers.TryGetValue(id, out existing);
            subscribers[id] = existing + handler;
        }

        /// <summary>
        /// Notifies the subscribers of an event.
        /// </summary>
        public void NotifyEvent(string id, string data)
        {
            Action<string> handler;
            if (subscribers.TryGetValue(id, out handler))
            {
                handler(data);
            }
        }
    }
}

namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// An element of the architecture, joined to a kernel.
    /// </summary>
    public interface IArchitectureElement
    {
        /// <summary>
        /// Kernel of the element.
        /// </summary>
        Kernel Kernel { get; }
    }
}
