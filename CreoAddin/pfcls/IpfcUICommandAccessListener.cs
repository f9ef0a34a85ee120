/*
 * COM interop callback that a command's access listener implements; CheckAccess implements it and
 * always returns 0.
 */
using System;
using System.Runtime.InteropServices;

namespace pfcls
{
    [ComImport]
    [Guid("9EDCD143-9F92-3B92-BE64-AA2D68CAB822")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IpfcUICommandAccessListener
 
    {
        int OnCommandAccess([In] bool _AllowErrorMessages);
    }
}
