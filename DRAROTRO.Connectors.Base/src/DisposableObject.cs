using System;

namespace DRAROTRO.Connectors.Base
{
    /// <summary>
    /// Base of the connector classes: Dispose releases managed resources, then unmanaged ones,
    /// once.
    /// </summary>
    [Serializable]
    public abstract class DisposableObject : IDisposable
    {
        [NonSerialized]
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            DisposeManagedResources();
            DisposeUnmanagedResources();
        }

        protected virtual void DisposeManagedResources()
        {
        }

        protected virtual void DisposeUnmanagedResources()
        {
        }
    }
}
