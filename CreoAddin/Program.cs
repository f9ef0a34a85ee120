/*
 * Connects asynchronously to a running Creo session, registers one upload menu command with an
 * action listener and an access listener, and adds a termination listener to the connection. It
 * then blocks in WaitForEvents, where Creo's callbacks such as MenuButtonListener.OnCommand run,
 * until that call returns or throws. A failure during registration is shown in a dialog, and the
 * event loop still starts.
 */
using System;
using pfcls;
using System.IO;
using CreoAddin.UI;
using AddinBase;
using AddinBase.Api;

namespace CreoAddin
{
    class Program
    {
        public static String TempUploadFolder = Path.GetTempPath();
        /// <summary>
        /// GetTempPath ends with a separator, so plain concatenation gives a full file path;
        /// MenuButtonListener exports the STEP file here and uploads it from here.
        /// </summary>
        public static String TempUploadFileName = TempUploadFolder + "creo.stp";

        private static String TextMessageFilesDir = Utils.AssemblyDirectory + "\\Launcher\\text";

        const bool DebugMode = false;
        const String logFileName = "C:\\C-Infinity\\addin-log.txt";
        private static void log(String m)
        {
        }

        private static void delLog()
        {
        }

        private static void AddMenu(IpfcSession ses, String name, String menu, Auth auth)
        {

            IpfcUICommandActionListener listener = new MenuButtonListener(ses, name, auth);
            // The command is created with its action listener first, and the access listener is
            // added to the same command object afterwards.
            IpfcUICommand button = ses.UICreateCommand(name, listener);

            button.SetIcon("icon.png");
            button.Designate(MenuButtonListener.MessageFile, menu, menu, menu);

            ((IpfcActionSource)button).AddActionListener(new CheckAccess(ses, name, auth));
        }

        static void Main(string[] args)
        {
            delLog();
            log("begin");

            CCpfcAsyncConnection cCpfcAsyncConnection = new CCpfcAsyncConnection();
            // Hands Creo the Launcher\text directory, which holds the message file named in
            // Designate.
            IpfcAsyncConnection connection = cCpfcAsyncConnection.Connect(null, null, TextMessageFilesDir, 50);
            IpfcSession session = connection.Session;
            log("step 1");

            TerminateActionListener termListener = new TerminateActionListener();
            Auth auth = new Auth(session);
            log("step 2");

            try
            {
                AddMenu(session, MenuButtonListener.UploadCommandName, MenuButtonListener.UploadMenuName, auth);

                ((IpfcActionSource)connection).AddActionListener(termListener);
                log("step 3");
            }
            catch (Exception ex)
            {
                log("ex 1");
                session.UIShowMessageDialog("error " + ex.GetType().Name + ": " + ex.Message, null);
            }
            log("step 4");

            Utils.ClearLog();
            Utils.Log("begin");

            try
            {
                // Blocks here for the rest of the run; any exception ends the loop and Main
                // returns.
                connection.WaitForEvents();
            }
            catch (Exception)
            {
                log("catch exit");
            }

            log("exit");
        }
    }
}
