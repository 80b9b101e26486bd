/*
 * Sends each event's XML to the registered handlers in the order they were added; removing a
 * handler or disposing the manager also disposes the handlers.
 */
using System;
using System.Collections.Generic;

namespace PelteMex.AppManager
{
    public class PerfEventMngr : IDisposable
    {
        List<IPerfEventHandler> _handlers;

        public PerfEventMngr()
        {
            _handlers = new List<IPerfEventHandler>();
        }

        ~PerfEventMngr()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        public void add_handler(IPerfEventHandler handler)
        {
            _handlers.Add(handler);
        }

        public void remove_handler(IPerfEventHandler handler)
        {
            _handlers.Remove(handler);
            // The handler is disposed even if it was not in the list, since the result of Remove
            // is not checked.
            handler.Dispose();
        }

        public void SendEvent(string eventXml)
        {
            foreach (IPerfEventHandler handler in _handlers)
            {
                handler.HandleEvent(eventXml);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _handlers != null)
            {
                foreach (IPerfEventHandler handler in _handlers)
                {
                    handler.Dispose();
                }
                // Clearing after disposal leaves no disposed handlers for a later SendEvent.
                _handlers.Clear();
            }
        }
    }
}
