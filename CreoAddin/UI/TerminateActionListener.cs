using AddinBase;
using pfcls;

namespace CreoAddin.UI
{
    /// <summary>
    /// Notified when the asynchronous connection terminates. It only records the event, and no code
    /// shown here reads IsTerminated.
    /// </summary>
    public class TerminateActionListener : IpfcAsyncActionListener, ICIPClientObject, IpfcActionListener
    {
        bool isTerminated = false;

        public void OnTerminate([System.Runtime.InteropServices.In] int _Status)
        {
            Utils.Log("TerminateActionListener.OnTerminate");
            isTerminated = true; 
        }

        public bool IsTerminated
        {
            get
            {
                return isTerminated;
            }
        }

        public string GetClientInterfaceName()
        {
            Utils.Log("TerminateActionListener.GetClientInterfaceName");
            return "IpfcAsyncActionListener";
        }
    }
}
