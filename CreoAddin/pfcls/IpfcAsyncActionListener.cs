/*
 * COM interop callback for connection termination; TerminateActionListener implements it and
 * receives the status.
 */
using System;
using System.Runtime.InteropServices;

namespace pfcls
{
    [ComImport]
    [Guid("EAE5963E-2530-3BF5-AB10-B9D4DDD22F43")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IpfcAsyncActionListener
    {
        void OnTerminate([In] int _Status);

    }
}
