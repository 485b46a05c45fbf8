/*
 * Stand-in for the host's service location: the registration attribute a plug-in's classes carry,
 * and the context handed to a provider's Init, which gives the host's real StructureMap container.
 */
using System;
using StructureMap;

namespace EPiServer.ServiceLocation
{
    public enum ServiceInstanceScope
    {
        Transient,
        Singleton
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ServiceConfigurationAttribute : Attribute
    {
        public ServiceConfigurationAttribute()
        {
        }

        public ServiceConfigurationAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; set; }

        public ServiceInstanceScope Lifecycle { get; set; }
    }

    public class ServiceConfigurationContext
    {
        private readonly IContainer _container;

        public ServiceConfigurationContext(IContainer container)
        {
            _container = container;
        }

        public IContainer StructureMap()
        {
            return _container;
        }
    }
}
