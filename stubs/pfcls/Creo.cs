// Stand-in for PTC Creo Parametric and the pfcls types of its VB API that the add-in calls; it
// is not Creo. It runs in the add-in's process: WaitForEvents reads the user's actions from
// standard input, one a line: "open PATH", a command's name to click it, or "exit".
using System;
using System.Collections.Generic;
using System.IO;

namespace pfcls
{
    public interface IpfcActionListener
    {
    }

    public interface IpfcExportInstructions
    {
    }

    public interface IpfcSTEP3DExportInstructions : IpfcExportInstructions
    {
    }

    public interface IpfcGeometryFlags
    {
    }

    public enum EpfcAssemblyConfiguration
    {
        EpfcEXPORT_ASM_SINGLE_FILE
    }

    public interface IpfcSession : IpfcBaseSession
    {
        IpfcUICommand UICreateCommand(string name, IpfcUICommandActionListener action);
        void UIShowMessageDialog(string message, object options);
    }

    public interface IpfcUICommand
    {
        void SetIcon(string icon);
        void Designate(string messageFile, string label, string help, string description);
    }

    public class CCpfcGeometryFlags : IpfcGeometryFlags
    {
        public IpfcGeometryFlags Create()
        {
            return new CCpfcGeometryFlags();
        }
    }

    public class CCpfcSTEP3DExportInstructions : IpfcSTEP3DExportInstructions
    {
        /// <summary>
        /// Creo's instructions carry the assembly configuration and geometry flags into the export;
        /// this stub ignores both arguments.
        /// </summary>
        public IpfcSTEP3DExportInstructions Create(EpfcAssemblyConfiguration configuration, IpfcGeometryFlags flags)
        {
            return new CCpfcSTEP3DExportInstructions();
        }
    }

    public class CCpfcAsyncConnection : IpfcAsyncConnection, IpfcActionSource, IpfcSession
    {
        string textPath;
        IpfcModel model;
        readonly List<IpfcActionListener> listeners = new List<IpfcActionListener>();
        readonly Dictionary<string, Command> commands = new Dictionary<string, Command>();

        /// <summary>
        /// Creo's Connect attaches to a Creo session already running and fails when none answers
        /// within the timeout; this stub ignores display, user and timeout, keeps only textPath for
        /// Designate and always returns itself.
        /// </summary>
        public IpfcAsyncConnection Connect(string display, string user, string textPath, int timeout)
        {
            this.textPath = textPath;
            return this;
        }

        public IpfcSession Session
        {
            get { return this; }
        }

        public IpfcModel CurrentModel
        {
            get { return model; }
        }

        public void AddActionListener(IpfcActionListener listener)
        {
            listeners.Add(listener);
        }

        public IpfcUICommand UICreateCommand(string name, IpfcUICommandActionListener action)
        {
            return commands[name] = new Command(this, name, action);
        }

        /// <summary>
        /// Creo shows a modal message dialog; this stub prints the message to standard output
        /// instead and ignores options.
        /// </summary>
        public void UIShowMessageDialog(string message, object options)
        {
            Console.WriteLine("message: " + message);
        }

        public void WaitForEvents()
        {
            string line;
            while ((line = Console.ReadLine()) != null && line != "exit")
            {
                Command command;
                if (line.StartsWith("open "))
                {
                    model = new Model(line.Substring(5));
                }
                else if (commands.TryGetValue(line, out command))
                {
                    command.Click();
                }
            }
            foreach (var listener in listeners)
            {
                if (Serves(listener, "IpfcAsyncActionListener"))
                {
                    ((IpfcAsyncActionListener)listener).OnTerminate(0);
                }
            }
        }

        /// <summary>
        /// Creo picks a listener's callback by the interface name that the listener reports.
        /// </summary>
        static bool Serves(object listener, string interfaceName)
        {
            var client = listener as ICIPClientObject;
            return client != null && client.GetClientInterfaceName() == interfaceName;
        }

        class Command : IpfcUICommand, IpfcActionSource
        {
            readonly CCpfcAsyncConnection creo;
            readonly string name;
            readonly IpfcUICommandActionListener action;
            readonly List<IpfcActionListener> listeners = new List<IpfcActionListener>();
            string icon;

            public Command(CCpfcAsyncConnection creo, string name, IpfcUICommandActionListener action)
            {
                this.creo = creo;
                this.name = name;
                this.action = action;
            }

            public void SetIcon(string icon)
            {
                this.icon = icon;
            }

            /// <summary>
            /// The message file holds four lines an entry: the key, the English text, the
            /// translation or "#", and "#".
            /// </summary>
            public void Designate(string messageFile, string label, string help, string description)
            {
                string[] lines = File.ReadAllLines(Path.Combine(creo.textPath, messageFile));
                for (int i = 0; i + 1 < lines.Length; i += 4)
                {
                    if (lines[i] == label)
                    {
                        Console.WriteLine("button \"" + lines[i + 1] + "\" (" + icon + "), command " + name);
                        return;
                    }
                }
                throw new KeyNotFoundException(label + " is not in " + messageFile);
            }

            public void AddActionListener(IpfcActionListener listener)
            {
                listeners.Add(listener);
            }

            /// <summary>
            /// Runs the command when every access listener answers 0, available.
            /// </summary>
            public void Click()
            {
                foreach (var listener in listeners)
                {
                    if (Serves(listener, "IpfcUICommandAccessListener") &&
                        ((IpfcUICommandAccessListener)listener).OnCommandAccess(true) != 0)
                    {
                        return;
                    }
                }
                if (Serves(action, "IpfcUICommandActionListener"))
                {
                    action.OnCommand();
                }
            }
        }

        class Model : IpfcModel
        {
            readonly string path;

            public Model(string path)
            {
                this.path = path;
            }

            public string FileName
            {
                get { return path; }
            }

            /// <summary>
            /// Writes the opened file as it is; the stand-in converts nothing.
            /// </summary>
            public void Export(string fileName, IpfcExportInstructions exportData)
            {
                File.Copy(path, fileName, true);
            }
        }
    }
}
