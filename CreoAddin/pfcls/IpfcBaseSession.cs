/*
 * COM interop view of the base session with only CurrentModel; MenuButtonListener casts its
 * IpfcSession to this to reach the model it exports.
 */
using System;
using System.Runtime.InteropServices;

namespace pfcls
{
    [ComImport]
    [Guid("F3834B58-E06B-3FDB-88AC-E36202D12D0D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IpfcBaseSession
    {
        [DispId(1610678284)]
        IpfcModel CurrentModel
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
