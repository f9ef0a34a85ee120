/*
 * Handles a click on the upload command. When the user is not logged in, the click only starts
 * login, so a second click is needed to upload. When logged in, it gets a token, shows a progress
 * dialog, exports the current model as a single STEP file to the temp path, and posts that file
 * with the dialog's SetProgress as the progress callback. The result is either a viewer link,
 * which is also opened in the browser, or an error message in the dialog, which is closed at the
 * end either way.
 */
using AddinBase;
using AddinBase.Api;
using AddinBase.UI;
using pfcls;
using System;
using System.IO;
using System.Threading;

namespace CreoAddin.UI
{
    public class MenuButtonListener : IpfcUICommandActionListener, ICIPClientObject
    {
        public const string UploadCommandName = "ElreLinUpload";
        public const string MessageFile = "msg_jlinstall.txt";
        public const string UploadMenuName = "C-Infinity Upload";

        IpfcSession session;
        String commandName;
        Auth auth;

        public MenuButtonListener(IpfcSession session, String commandName, Auth auth)
        {
            this.session = session;
            this.commandName = commandName;
            this.auth = auth;
        }

        public string GetClientInterfaceName()
        {
            Utils.Log("MenuButtonListener.GetClientInterfaceName");
            return "IpfcUICommandActionListener";
        }

        public void OnCommand()
        {
            // Login and upload are exclusive branches; a successful login does not continue into
            // the upload.
            if (!auth.IsLogin())
            {
                auth.Login();
            }
            else
            {
                var token = auth.GetToken();
                // A null token ends the click silently, before any dialog is shown.
                if (token == null)
                {
                    return;
                }

                var progressDlg = new MiniProgress();
                try
                {
                    progressDlg.ShowInThread();
                    // Waits 500 ms after starting the dialog's thread before the blocking export
                    // begins.
                    Thread.Sleep(500);

                    IpfcBaseSession baseSession = (IpfcBaseSession)session;
                    IpfcModel model = baseSession.CurrentModel;
                    IpfcGeometryFlags geometryFlags = new CCpfcGeometryFlags().Create();
                    // Asks for the whole assembly in one STEP file, so exactly one file is
                    // uploaded.
                    IpfcSTEP3DExportInstructions stepInstructions = new CCpfcSTEP3DExportInstructions().Create(EpfcAssemblyConfiguration.EpfcEXPORT_ASM_SINGLE_FILE, geometryFlags);
                    IpfcExportInstructions exportInstructions = (IpfcExportInstructions)stepInstructions;

                    if (!Directory.Exists(Program.TempUploadFolder))
                    {
                        Directory.CreateDirectory(Program.TempUploadFolder);
                    }

                    model.Export(Program.TempUploadFileName, exportInstructions);

                    // Fallback name used when the model has no file name; otherwise only the last
                    // path segment is sent, e.g. C:\work\bracket.asm gives bracket.asm.
                    String modelFileName = "creo.asm";
                    if (!String.IsNullOrWhiteSpace(model.FileName))
                    {
                        modelFileName = Path.GetFileName(model.FileName);
                    }

                    var resp = Api.instance.PostAssemblyFile(token, Program.TempUploadFileName, progressDlg.SetProgress, modelFileName);

                    // A null response or an empty viewerUrl counts as failure; the server's
                    // message is shown when a response exists, else a fixed text.
                    if (resp == null || String.IsNullOrEmpty(resp.viewerUrl))
                    {
                        progressDlg.SetError(resp != null ? resp.message : "Upload failed");
                    }
                    else
                    {
                        progressDlg.SetOpenLink(resp.viewerUrl);
                        Utils.OpenUrl(resp.viewerUrl);
                    }
                }
                catch (Exception ex)
                {
                    // Export, upload and file errors all end here, so the dialog shows the message
                    // instead of the exception reaching Creo.
                    progressDlg.SetError(ex.Message);
                }

                // Runs after both success and caught failure, because the catch does not rethrow.
                progressDlg.CloseInThread();
            }
        }
    }
}
