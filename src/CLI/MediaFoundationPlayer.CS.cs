/*
 * Wraps a raw native CMediaPlayer pointer and frees it through the dispose pattern. Both Dispose
 * branches run uninit before delete on the same pointer and then null the field, so later calls to
 * Dispose do nothing. Subclasses read the protected pointer and treat null as no player.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CLI
{
    public class NativePlayerHandle : System.IDisposable
    {
        protected unsafe CMediaPlayer* m_Instance;

        public unsafe NativePlayerHandle(CMediaPlayer* instance)
        {
            m_Instance = instance;
        }

        private unsafe void DestroyInstance()
        {
            if (m_Instance != null)
            {
                CMediaPlayer* p = m_Instance;
                NativeMethods.uninit(p);
                NativeMethods.delete(p);
                // Clearing the pointer stops a second Dispose from deleting freed memory.
                m_Instance = null;
            }
        }

        private unsafe void ReleaseInstance()
        {
            if (m_Instance != null)
            {
                CMediaPlayer* p = m_Instance;
                NativeMethods.uninit(p);
                NativeMethods.delete(p);
                m_Instance = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches free the native player in the same way.
            if (disposing)
                DestroyInstance();
            else
                ReleaseInstance();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
