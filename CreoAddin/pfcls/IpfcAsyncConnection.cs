/*
 * COM interop view of the async connection, exposing only its Session and WaitForEvents, which
 * Program calls to block and dispatch callbacks.
 */
using System;
using System.Runtime.InteropServices;


namespace pfcls
{
    [ComImport]
    [Guid("D6FF3ADF-A7E3-3DD9-8426-F2C745518457")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IpfcAsyncConnection
    {
        [DispId(1610678272)]
        IpfcSession Session
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        void WaitForEvents();
    }
}
