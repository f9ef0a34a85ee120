using AddinBase;
using pfcls;

namespace CreoAddin.UI
{
    /// <summary>
    /// Notified when the asynchronous connection terminates. It only records the event, and no code
    /// shown here reads IsTermanate.
    /// </summary>
    public class TerminateActionListener : IpfcAsyncActionListener, ICIPClientObject, IpfcActionListener
    {
        bool isTermate = false;

        public void OnTerminate([System.Runtime.InteropServices.In] int _Status)
        {
            Utils.Log("TerminateActionListener.OnTerminate");
            isTermate = true; 
        }

        public bool IsTermanate
        {
            get
            {
                return isTermate;
            }
        }

        public string GetClientInterfaceName()
        {
            Utils.Log("TerminateActionListener.GetClientInterfaceName");
            return "IpfcAsyncActionListener";
        }
    }
}
