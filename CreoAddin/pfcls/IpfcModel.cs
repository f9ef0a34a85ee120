/*
 * COM interop view of a model with only FileName and Export; MenuButtonListener exports to the
 * temp STEP path and sends FileName's last segment as the upload name.
 */
using System;
using System.Runtime.InteropServices;

namespace pfcls
{
    [ComImport]
    [Guid("F266A38C-E52D-3BC0-A2EE-BE40392507EE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IpfcModel
    {
        [DispId(1610678287)]
        string FileName
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        void Export([In, MarshalAs(UnmanagedType.BStr)] string _FileName, [In, MarshalAs(UnmanagedType.Interface)] IpfcExportInstructions _ExportData);
    }
}
