/*
 * Access listener attached to the upload command in Program.AddMenu; OnCommandAccess returns 0 on
 * every call, whatever allowErrorMessages is, so the stored session, command name and auth do not
 * affect the result.
 */
using AddinBase.Api;
using AddinBase.UI;
using pfcls;
using System;

namespace CreoAddin.UI
{
    public class CheckAccess : ICIPClientObject, IpfcUICommandAccessListener, IpfcActionListener
    {
        IpfcBaseSession session;
        String commandName;
        Auth auth;

        public CheckAccess(IpfcSession session, String commandName, Auth auth)
        {
            this.session = (IpfcBaseSession)session;
            this.commandName = commandName;
            this.auth = auth;
        }

        public string GetClientInterfaceName()
        {
            AddinBase.Utils.Log("CheckAccess.GetClientInterfaceName");
            // Reports which COM interface this client object serves, as Creo asks through
            // ICIPClientObject.
            return "IpfcUICommandAccessListener";
        }

        public int OnCommandAccess(bool allowErrorMessages)
        {
            return 0;
        }
    }
}
