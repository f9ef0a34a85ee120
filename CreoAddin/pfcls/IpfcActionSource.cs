/*
 * COM interop view of an action source; Program casts the command button and connection to it to
 * attach listeners.
 */
using System;
using System.Runtime.InteropServices;

namespace pfcls
{
    [ComImport]
    [Guid("BEB6806F-8941-3966-B860-7BD3A1EE69C4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IpfcActionSource
    {
        void AddActionListener([In, MarshalAs(UnmanagedType.Interface)] IpfcActionListener _Listener);
    }
}
