/*
 * COM interop callback run when a designated command is chosen; MenuButtonListener implements it
 * to perform the upload.
 */
using System;
using System.Runtime.InteropServices;

namespace pfcls
{
    [ComImport]
    [Guid("1D0F309B-44CE-3178-B160-7E9F4EC2C8E4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IpfcUICommandActionListener
    {
        void OnCommand();
    }
}
