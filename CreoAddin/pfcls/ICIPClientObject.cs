/*
 * COM interop declaration, matched by GUID, through which listener objects report the interface
 * name they implement.
 */
using System;
using System.Runtime.InteropServices;

namespace pfcls
{
    [ComImport]
    [Guid("BA419181-388C-11D3-A5B3-00C04F8EEB79")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICIPClientObject
       
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetClientInterfaceName();
    }
}
