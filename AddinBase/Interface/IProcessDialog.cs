/*
 * Lets long-running work show a dialog, report progress, offer a link or error, and close it.
 */
namespace AddinBase.Interface
{
    public interface IProcessDialog
    {
        void ShowInThread();
        void SetProgress(int progress);
        void SetOpenLink(string url);
        void SetError(string error);
        void CloseInThread();
    }
}
