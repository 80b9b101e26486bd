/*
 * Base performance-event handler whose HandleEvent does nothing; subclasses override it and the
 * Dispose(bool) hook.
 */
using System;

namespace PelteMex.AppManager
{
    public class IPerfEventHandler : IDisposable
    {
        public virtual void HandleEvent(string eventXml)
        {

        }

        #region IDisposable Members

        ~IPerfEventHandler()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Skips the finalizer once Dispose has already run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
