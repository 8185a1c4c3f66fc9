using System;
using System.ComponentModel.Design;

namespace ZALRELIN.Common
{
    /// <summary>
    /// A service container that can be handed across application domains by reference; device
    /// connections keep the services their devices add to them here. Disposing it disposes the
    /// services it holds.
    /// </summary>
    public class MarshalByRefServiceContainer : MarshalByRefObject, IServiceContainer, IDisposable
    {
        private readonly ServiceContainer container = new ServiceContainer();

        public void AddService(Type serviceType, object serviceInstance)
        {
            container.AddService(serviceType, serviceInstance);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            container.AddService(serviceType, serviceInstance, promote);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            container.AddService(serviceType, callback);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            container.AddService(serviceType, callback, promote);
        }

        public void RemoveService(Type serviceType)
        {
            container.RemoveService(serviceType);
        }

        public void RemoveService(Type serviceType, bool promote)
        {
            container.RemoveService(serviceType, promote);
        }

        public object GetService(Type serviceType)
        {
            return container.GetService(serviceType);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                container.Dispose();
            }
        }
    }
}
